/*
 * Raises async request events for opening the store or the user area; each method raises only its
 * own event and awaits the subscribers' handling.
 */
using Eltador.Cad;
using Eltador.Events;
using System;
using System.Threading.Tasks;

namespace Eltador.Sketchup.Plugin.UserInterface;

public class SketchupLicense : ICadLicense
{
    /// <inheritdoc />
    public event EventHandler<AsyncEventArgs> OpenEltadorStoreRequested;

    /// <inheritdoc />
    public event EventHandler<AsyncEventArgs> OpenUserAreaRequested;

    /// <inheritdoc />
    public async Task RequestOpenEltadorStoreAsync()
    {
        await OpenEltadorStoreRequested.InvokeAsync(this, new AsyncEventArgs());
    }

    /// <inheritdoc />
    public async Task RequestOpenUserAreaAsync()
    {
        await OpenUserAreaRequested.InvokeAsync(this, new AsyncEventArgs());
    }
}
