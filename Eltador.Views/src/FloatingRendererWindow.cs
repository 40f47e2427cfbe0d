using System;
using Avalonia;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;

namespace Eltador.Views;

/// <summary>
/// A tool window that floats over the renderer panel rather than the whole renderer window: it is
/// placed inside the panel by its alignment and margin, follows the panel's size and is no wider
/// than the panel.
/// </summary>
public class FloatingRendererWindow : FloatingOverlayWindow
{
  private readonly IRendererWindow _renderer;

  public FloatingRendererWindow(IRendererWindow renderer) : base(renderer.Window)
  {
    _renderer    = renderer;
    EltadorTheme = EltadorTheme.Renderer;
  }

  protected IRendererWindow Renderer => _renderer;

  protected override void OnLoaded(RoutedEventArgs e)
  {
    base.OnLoaded(e);

    // The panel's size, not the window's, places this window.
    OwnerWindow.SizeChanged             -= Owner_SizeChanged;
    _renderer.RendererPanel.SizeChanged += Owner_SizeChanged;
  }

  protected override void OnClosed(EventArgs e)
  {
    _renderer.RendererPanel.SizeChanged -= Owner_SizeChanged;

    base.OnClosed(e);
  }

  protected override PixelRect GetWindowBounds()
  {
    return _renderer.RendererScreenGeometry;
  }

  protected override void RestrictWidth()
  {
    MaxWidth = Math.Max(0, _renderer.RendererPanel.Bounds.Width - Margin.Left - Margin.Right);
  }
}
