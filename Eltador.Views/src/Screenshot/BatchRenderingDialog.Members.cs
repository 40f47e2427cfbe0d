/*
 * Routes the dialog's closing through its Window_Closing handler, after the base override.
 */
using Avalonia.Controls;

namespace Eltador.Views.Screenshot;

public partial class BatchRenderingDialog
{
    protected override void OnClosing(WindowClosingEventArgs e)
    {
        base.OnClosing(e);
        Window_Closing(this, e);
    }
}
