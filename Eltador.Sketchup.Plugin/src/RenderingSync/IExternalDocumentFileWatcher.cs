/*
 * Declares watching one definition's external file between Initialize and Uninitialize, and
 * reporting whether it watches a given definition's path.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync
{
    public interface IExternalDocumentFileWatcher
    {
        void Initialize(IComponentDefinition definition);
        void Uninitialize();
        bool IsWatchingPathOfDefinition(IComponentDefinition definition);
    }
}
