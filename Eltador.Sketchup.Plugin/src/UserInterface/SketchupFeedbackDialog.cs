/*
 * Lets callers ask for the feedback dialog by raising an async event for subscribers and awaiting
 * their handling.
 */
using Eltador.Cad;
using Eltador.Events;
using System;
using System.Threading.Tasks;

namespace Eltador.Sketchup.Plugin.UserInterface;

public class SketchupFeedbackDialog : ICadFeedbackDialog
{
    /// <inheritdoc />
    public event EventHandler<AsyncEventArgs> OpenFeedbackDialogRequested;

    /// <inheritdoc />
    public async Task RequestOpenFeedbackDialogAsync()
    {
        await OpenFeedbackDialogRequested.InvokeAsync(this, new AsyncEventArgs());
    }
}
