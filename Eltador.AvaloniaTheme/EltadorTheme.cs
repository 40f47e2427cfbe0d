namespace Eltador.AvaloniaTheme;

/// <summary>The colour scheme a window asks for; None follows the application.</summary>
public enum EltadorTheme
{
    None,
    Light,
    Dark,
    Renderer,
    Prohibited,
}
