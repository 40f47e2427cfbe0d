/*
 * Collects modified materials and the IDs of removed ones; HasData is true when either list holds
 * at least one entry.
 */
using System.Collections.Generic;
using System.Linq;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Materials;

public class ChangedMaterials
{
    public List<IMaterial> ModifiedMaterials { get; } = [];
    public List<EntityId> RemovedMaterialIds { get; } = [];

    public bool HasData => ModifiedMaterials.Any() || RemovedMaterialIds.Any();
}
