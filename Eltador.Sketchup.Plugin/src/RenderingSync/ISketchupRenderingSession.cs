/*
 * Declares a rendering session for one document and export target. It is initialized with
 * cancellation and closed explicitly, exposes its flat world context, and returns a disposable
 * from disabling its observers.
 */
using System;
using System.Threading;
using Eltador.Cad.FlatWorld;
using Eltador.Cad.RenderingSync;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.RenderingSync
{
    public interface ISketchupRenderingSession : ICadRenderingSession
    {
        IDisposable DisableObservers();
        FlatWorldContext WorldContext { get; }
        void Initialize(SketchupDocument document, ExportTarget exportTarget, CancellationToken cancellationToken);
        void Close();
    }
}
