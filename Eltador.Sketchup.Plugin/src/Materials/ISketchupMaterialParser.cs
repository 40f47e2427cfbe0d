/*
 * Declares turning host materials into rendering materials. Two bulk calls return dictionaries
 * keyed by export id: one walks a whole model, reporting progress as an int pair and honoring
 * cancellation; the other takes an already collected id-to-material map from an external document
 * and uses a given id generator. The single-material overloads may return null, and one also
 * reports the version of any serialized extra data.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.Materials;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Materials
{
    public interface ISketchupMaterialParser
    {
        Dictionary<ExportId, WorldGraphMaterial> ParseAllMaterialsAndTextures(IModel model, Action<Tuple<int, int>>? progress = null, CancellationToken cancellationToken = default);
        Dictionary<ExportId, WorldGraphMaterial> ParseAllMaterialsFromExternalDocument(IReadOnlyDictionary<ExportId, IMaterial> materials, ISketchupExportIdGenerator idGenerator, string? externalDocumentPersistentId, CancellationToken cancellationToken);
        Material? ParseMaterial(IMaterial material, TextureSourceOption? textureSourceOption);
        Material? ParseMaterial(IMaterial material, TextureSourceOption? textureSourceOption, out int? serializedSketchupMaterialVersion);
    }
}
