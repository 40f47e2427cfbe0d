namespace Eltador.AvaloniaTheme;

/// <summary>The button a message box or dialog was closed with; None when it was closed otherwise.</summary>
public enum DialogResult
{
    None,
    Ok,
    OK = Ok,
    Okay = Ok,
    Cancel,
    Yes,
    No,
    Save,
    Discard,
    Abort,
    Close,
    /// <summary>A removal confirmed: the prompt's Yes.</summary>
    Delete = Yes,
}
