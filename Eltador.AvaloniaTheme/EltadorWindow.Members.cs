/*
 * Lets the window close itself when Escape is pressed with no modifiers and no control has handled
 * the key.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace Eltador.AvaloniaTheme;

public partial class EltadorWindow
{
    /// <summary>Whether Escape, when nothing in the window takes it, closes the window.</summary>
    public static readonly StyledProperty<bool> CloseOnEscapeProperty =
        AvaloniaProperty.Register<EltadorWindow, bool>(nameof(CloseOnEscape));

    public bool CloseOnEscape
    {
        get => GetValue(CloseOnEscapeProperty);
        set => SetValue(CloseOnEscapeProperty, value);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        // base.OnKeyDown runs first so that controls can mark Escape handled. With a modifier
        // held, such as Shift+Escape, the window stays open.
        if (!e.Handled && CloseOnEscape && e.Key == Key.Escape && e.KeyModifiers == KeyModifiers.None)
        {
            e.Handled = true;
            Close();
        }
    }
}
