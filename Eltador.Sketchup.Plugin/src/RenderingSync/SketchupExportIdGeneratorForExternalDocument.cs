/*
 * Export ids of a model file linked into the open model: each id is paired with the id of the
 * definition that holds the file, so they never meet the open model's own ids. The materials the
 * linked geometry names are collected for the material export that follows.
 */
using Eltador.Cad.ExportedWorld;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync;

public class SketchupExportIdGeneratorForExternalDocument(int definitionId) : ISketchupExportIdGenerator
{
    private readonly Dictionary<ExportId, IMaterial> _requestedMaterials = new();

    /// <summary>An id inside the linked file held by the definition.</summary>
    public readonly record struct Id(int DefinitionId, int EntityId);

    public IReadOnlyDictionary<ExportId, IMaterial> RequestedMaterials => _requestedMaterials;

    public ExportId Export(EntityId? id) => id is { } value ? new ExportId(new Id(definitionId, value.Value)) : default;

    public ExportId Export(IMaterial material)
    {
        if (material is null)
        {
            return default;
        }
        var exportId = Export(material.Id);
        _requestedMaterials[exportId] = material;
        return exportId;
    }

    public ExportId Export(ITexture? texture) => texture is null ? default : Export(texture.Id);
}
