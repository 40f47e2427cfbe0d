/*
 * Lets callers ask for the general settings dialog by raising an async event for subscribers and
 * awaiting their handling.
 */
using Eltador.Cad;
using Eltador.Events;
using System;
using System.Threading.Tasks;

namespace Eltador.Sketchup.Plugin.UserInterface;

public class SketchupSettings : ICadSettings
{
    /// <inheritdoc />
    public event EventHandler<AsyncEventArgs> OpenGeneralSettingsDialogRequested;

    /// <inheritdoc />
    public async Task RequestOpenGeneralSettingsDialogAsync()
    {
        await OpenGeneralSettingsDialogRequested.InvokeAsync(this, new AsyncEventArgs());
    }
}
