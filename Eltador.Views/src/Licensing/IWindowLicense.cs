using Avalonia.Controls;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.Licensing;

/// <summary>The licence of one window, as the window's own code uses it.</summary>
public interface IWindowLicense
{
    void ShowLicenseAcquiringWindow(EltadorWindow window, string title, Control? leftContent = null);
}
