/*
 * Declares mapping entity ids, materials and optional textures to the export ids used in exported
 * world data.
 */
using Eltador.Cad.ExportedWorld;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync
{
    public interface ISketchupExportIdGenerator
    {
        ExportId Export(EntityId? id);
        ExportId Export(IMaterial material);
        ExportId Export(ITexture? texture);
    }
}
