using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;

namespace Eltador.AvaloniaTheme;

/// <summary>
/// A borderless, transparent window that floats over its owner, placed inside the owner's bounds
/// by its own alignment and margin, and kept there when the owner moves or resizes.
/// </summary>
public class FloatingOverlayWindow : EltadorWindow
{
    public FloatingOverlayWindow(EltadorWindow owner)
    {
        OwnerWindow = owner;
        SystemDecorations = SystemDecorations.None;
        ShowInTaskbar = false;
        CanResize = false;
        SizeToContent = SizeToContent.WidthAndHeight;
        Background = Brushes.Transparent;
        TransparencyLevelHint = new[] { WindowTransparencyLevel.Transparent };
        WindowStartupLocation = WindowStartupLocation.Manual;
    }

    public EltadorWindow OwnerWindow { get; }

    /// <summary>The screen rectangle the window is placed in: the owner's client area.</summary>
    protected virtual PixelRect GetWindowBounds() =>
        new(OwnerWindow.Position, PixelSize.FromSize(OwnerWindow.ClientSize, OwnerWindow.RenderScaling));

    /// <summary>Keeps the window no wider than the owner less the margin.</summary>
    protected virtual void RestrictWidth()
    {
        MaxWidth = Math.Max(0, OwnerWindow.ClientSize.Width - Margin.Left - Margin.Right);
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        OwnerWindow.SizeChanged += Owner_SizeChanged;
        OwnerWindow.PositionChanged += Owner_PositionChanged;
        SizeChanged += Owner_SizeChanged;
        UpdatePlacement();
    }

    protected override void OnClosed(EventArgs e)
    {
        OwnerWindow.SizeChanged -= Owner_SizeChanged;
        OwnerWindow.PositionChanged -= Owner_PositionChanged;
        SizeChanged -= Owner_SizeChanged;
        base.OnClosed(e);
    }

    protected void Owner_SizeChanged(object? sender, SizeChangedEventArgs e) => UpdatePlacement();

    private void Owner_PositionChanged(object? sender, PixelPointEventArgs e) => UpdatePlacement();

    private void UpdatePlacement()
    {
        RestrictWidth();
        var bounds = GetWindowBounds();
        var scaling = RenderScaling;
        var size = PixelSize.FromSize(Bounds.Size, scaling);
        var margin = Margin * scaling;

        var x = HorizontalAlignment switch
        {
            HorizontalAlignment.Left => bounds.X + (int)margin.Left,
            HorizontalAlignment.Right => bounds.Right - size.Width - (int)margin.Right,
            _ => bounds.X + (bounds.Width - size.Width) / 2,
        };
        var y = VerticalAlignment switch
        {
            VerticalAlignment.Top => bounds.Y + (int)margin.Top,
            VerticalAlignment.Bottom => bounds.Bottom - size.Height - (int)margin.Bottom,
            _ => bounds.Y + (bounds.Height - size.Height) / 2,
        };
        Position = new PixelPoint(x, y);
    }
}
