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
    Abort,
    Close,
    /// <summary>The leave prompt's Save: its callers read it as Yes.</summary>
    Save = Yes,
    /// <summary>The leave prompt's Discard: its callers read it as No.</summary>
    Discard = No,
    /// <summary>A removal confirmed: the prompt's Yes.</summary>
    Delete = Yes,
}
