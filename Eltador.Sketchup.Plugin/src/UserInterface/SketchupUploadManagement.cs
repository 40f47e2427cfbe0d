/*
 * Raises OpenUploadManagementDialogRequested asynchronously so that subscribers can open the
 * upload management dialog.
 */
using System;
using System.Threading.Tasks;
using Eltador.Async;
using Eltador.Cad;

namespace Eltador.Sketchup.Plugin.UserInterface;

public class SketchupUploadManagement : ICadUploadManagement
{
    public event EventHandler<AsyncEventArgs> OpenUploadManagementDialogRequested;

    public async Task RequestOpenUploadManagementDialogAsync()
    {
        await OpenUploadManagementDialogRequested.InvokeAsync(this, new AsyncEventArgs());
    }
}
