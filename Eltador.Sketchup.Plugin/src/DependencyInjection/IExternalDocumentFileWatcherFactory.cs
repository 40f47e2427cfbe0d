/*
 * Creates a watcher for the external document referenced by a given component definition.
 */
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.DependencyInjection
{
    public interface IExternalDocumentFileWatcherFactory
    {
        IExternalDocumentFileWatcher CreateExternalDocumentFileObserver(IComponentDefinition definition);
    }
}
