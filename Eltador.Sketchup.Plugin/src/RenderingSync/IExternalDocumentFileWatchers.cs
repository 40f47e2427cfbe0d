/*
 * Declares keeping a set of file watchers: each is added per definition, and they are removed
 * singly or all at once for one model id.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync
{
    public interface IExternalDocumentFileWatchers
    {
        void AddFileWatcher(IComponentDefinition definition);
        void RemoveAllModelFileWatchers(long uniqueModelId);
        void RemoveFileWatcher(IExternalDocumentFileWatcher fileWatcher);
    }
}
