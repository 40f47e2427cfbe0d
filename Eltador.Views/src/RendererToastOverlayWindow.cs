/*
 * Shows toast notifications over a renderer window, sized and placed by the renderer panel rather
 * than by the whole owner window. When loaded, it moves the size-change subscription from the
 * owner window to the renderer panel. On macOS it also marks the native toast window as a
 * full-screen auxiliary and hides the toast when the renderer is about to minimise. It shows the
 * toast again when the owner's window state changes while the owner is visible and not minimised.
 * Closing undoes these subscriptions.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.MacInterop.AppKit;

namespace Eltador.Views;

public class RendererToastOverlayWindow : ToastOverlayWindow
{
  private readonly IRendererWindow _renderer;
  private WindowObserver _rendererObserver;

  public RendererToastOverlayWindow(IRendererWindow renderer) : base(renderer.Window)
  {
    _renderer   = renderer;
    EltadorTheme = EltadorTheme.Renderer;
  }

  protected override void OnClosed(EventArgs e)
  {
    // The native observer is set to null after removal, so a later close, or any close on another
    // platform, skips this step.
    if (OperatingSystem.IsMacOS() && _rendererObserver != null)
    {
      _rendererObserver.RemoveObserver();
      _rendererObserver = null;
    }
    
    OwnerWindow.PropertyChanged -= RendererWindow_PropertyChanged;
    _renderer.RendererPanel.SizeChanged -= Owner_SizeChanged;
    
    base.OnClosed(e);
  }

  protected override void OnLoaded(RoutedEventArgs e)
  {
    base.OnLoaded(e);
    
    // The base subscription to the owner's size is swapped for the renderer panel's, so width
    // limits follow the same panel that RestrictWidth reads.
    OwnerWindow.SizeChanged       -= Owner_SizeChanged;
    _renderer.RendererPanel.SizeChanged += Owner_SizeChanged;

    if (OperatingSystem.IsMacOS())
    {
      SetupMacBehavior();
    }
  }

  protected override PixelRect GetWindowBounds()
  {
    return _renderer.RendererScreenGeometry;
  }

  protected override void RestrictWidth()
  {
    // Example: an 800-wide panel with left and right margins of 10 gives a MaxWidth of 780.
    MaxWidth = _renderer.RendererPanel.Bounds.Width - Margin.Left - Margin.Right;
  }

  private void Renderer_OnWillMinimize()
  {
    Hide();
  }

  private void RendererWindow_PropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
  {
    if (e.Property == Avalonia.Controls.Window.WindowStateProperty
        && OwnerWindow.WindowState != WindowState.Minimized
        && OwnerWindow.IsVisible)
    {
      Show(OwnerWindow);
    }
  }

  [System.Runtime.Versioning.SupportedOSPlatform("macos")]
  private void SetupMacBehavior()
  {
    OwnerWindow.PropertyChanged += RendererWindow_PropertyChanged;

    var rendererWindowHandler = _renderer.Window.TryGetPlatformHandle();

    if (rendererWindowHandler is null)
    {
      return;
    }
    
    var toastWindowHandler = TryGetPlatformHandle();

    if (toastWindowHandler is null)
    {
      return;
    }

    var toastNSWindow = Eltador.MacInterop.AppKit.Window.FromPointer(toastWindowHandler.Handle);

    toastNSWindow.CollectionBehavior
      = WindowCollectionBehavior.FullScreenAuxiliary
        | WindowCollectionBehavior.FullScreenDisallowsTiling
        | WindowCollectionBehavior.ParticipatesInCycle;

    var rendererNSWindow = Eltador.MacInterop.AppKit.Window.FromPointer(rendererWindowHandler.Handle);

    _rendererObserver = rendererNSWindow.GetObserver(
      "NSWindowWillMiniaturizeNotification",
      Renderer_OnWillMinimize
    );
  }
}
