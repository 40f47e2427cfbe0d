/*
 * Shows a toast over a target window with an optional header, duration, icon, overlay options and
 * any number of action buttons.
 */
using Avalonia.Styling;
using Eltador.AvaloniaTheme;

namespace Eltador.Views
{
    public interface IToastNotificationService
    {
        public void ShowToast(
            EltadorWindow targetWindow,
            string message,
            string header = null,
            int duration = -1,
            ControlTheme icon = null,
            ToastOverlayWindowOptions overlayWindowOptions = null,
            params ToastControl.ToastActionButton[] buttons);
    }
}
