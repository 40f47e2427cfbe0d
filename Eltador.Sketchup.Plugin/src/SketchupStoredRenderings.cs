/*
 * Stored-rendering support for SketchUp: storing a screenshot does no work and returns an already
 * completed task, whatever document, view name or file is given.
 */
using System;
using System.Threading.Tasks;
using Eltador.Cad;
using Eltador.Cad.Documents;
using Eltador.Cad.RenderingSync;

namespace Eltador.Sketchup.Plugin;

/// <inheritdoc cref="Eltador.Cad.ICadStoredRenderings" />
public class SketchupStoredRenderings : ICadStoredRenderings
{
    public event EventHandler<TakeScreenshotRequestEventArgs> TakeScreenshotRequested;

    /// <inheritdoc cref="Eltador.Cad.ICadStoredRenderings.StoreScreenshotAsync"/>
    public Task StoreScreenshotAsync(ICadDocument targetDocument, string viewName, string sourceFilename)
    {
        return Task.FromResult(0);
    }
}
