/*
 * Declares a user control that builds its markup-defined layout on construction.
 */
namespace Eltador.Views.Licensing;

public partial class WindowLicenseDebugControl : Avalonia.Controls.UserControl
{
    public WindowLicenseDebugControl()
    {
        this.InitializeComponent();
    }
}
