/*
 * Lets callers ask for the about dialog by raising an async event for subscribers and awaiting
 * their handling.
 */
using Eltador.Cad;
using Eltador.Events;
using System;
using System.Threading.Tasks;

namespace Eltador.Sketchup.Plugin.UserInterface;

public class SketchupAboutDialog : ICadAboutDialog
{
    /// <inheritdoc />
    public event EventHandler<AsyncEventArgs> OpenAboutDialogRequested;

    /// <inheritdoc />
    public async Task RequestOpenAboutDialogAsync()
    {
        await OpenAboutDialogRequested.InvokeAsync(this, new AsyncEventArgs());
    }
}
