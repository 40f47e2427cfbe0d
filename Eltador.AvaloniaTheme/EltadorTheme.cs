namespace Eltador.AvaloniaTheme;

/// <summary>The colour scheme a window asks for; None follows the application.</summary>
public enum EltadorTheme
{
    None,
    Light,
    Dark,
    Renderer,
    Prohibited,
    /// <summary>The light scheme of the older dialogs (the trial survey).</summary>
    Classic,
}
