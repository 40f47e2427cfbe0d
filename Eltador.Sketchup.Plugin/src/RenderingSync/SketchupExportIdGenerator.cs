/*
 * Export ids of the open model: an entity, material or texture is exported under its host entity
 * id; nothing (null) gets the empty id.
 */
using Eltador.Cad.ExportedWorld;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync;

public class SketchupExportIdGenerator : ISketchupExportIdGenerator
{
    public ExportId Export(EntityId? id) => id is { } value ? new ExportId(value) : default;

    public ExportId Export(IMaterial material) => material is null ? default : new ExportId(material.Id);

    public ExportId Export(ITexture? texture) => texture is null ? default : new ExportId(texture.Id);
}
