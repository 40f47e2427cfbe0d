using Avalonia;

namespace Eltador.AvaloniaTheme.Layout;

/// <summary>The layout measures of the dialogs: window margins, button spacing and button width.</summary>
public static class Theme
{
    public static SpacingValues Spacing { get; } = new();

    public static ButtonValues Buttons { get; } = new();

    public sealed class SpacingValues
    {
        /// <summary>The margin of a window's content.</summary>
        public Thickness Windows { get; } = new(16);

        /// <summary>The gap after a button in a row of buttons.</summary>
        public Thickness ButtonMarginInline { get; } = new(0, 0, 8, 0);
    }

    public sealed class ButtonValues
    {
        public double MinWidth { get; } = 96;
    }
}
