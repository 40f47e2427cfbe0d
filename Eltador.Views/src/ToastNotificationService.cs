using Avalonia.Styling;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;

namespace Eltador.Views
{
    /// <summary>
    /// Shows a toast in a window of its own over the target window; over the renderer window it
    /// follows the renderer's surface.
    /// </summary>
    public class ToastNotificationService : IToastNotificationService
    {
        public void ShowToast(
            EltadorWindow targetWindow,
            string message,
            string header = null,
            int duration = -1,
            ControlTheme icon = null,
            ToastOverlayWindowOptions overlayWindowOptions = null,
            params ToastControl.ToastActionButton[] buttons)
        {
            Dispatcher.UIThread.Post(() =>
            {
                var toast = new ToastControl(message, header, duration, icon, buttons);
                var overlay = targetWindow is IRendererWindow renderer
                    ? new RendererToastOverlayWindow(renderer)
                    : new ToastOverlayWindow(targetWindow);
                overlay.SetToast(toast);
            });
        }
    }
}
