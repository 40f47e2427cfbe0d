/*
 * Exposes one event, raised when the host application shuts down.
 */
using System;

namespace Eltador.Sketchup.Plugin.Documents
{
    /// <summary>
    /// Provides functionality to observe shutdown events in the SketchUp environment.
    /// </summary>
    public interface ISketchupShutdownObserver
    {
        event EventHandler<EventArgs>? SketchupShutdown;
    }
}
