using Eltador.Cad.Materials;

namespace Eltador.Cad.ExportedWorld;

/// <summary>A material as the world graph carries it.</summary>
public record WorldGraphMaterial(Material Material)
{
    public static implicit operator WorldGraphMaterial(Material material) => new(material);
}

/// <summary>The materials of a world by their export id.</summary>
public record WorldGraphMaterials(IReadOnlyDictionary<ExportId, WorldGraphMaterial> Materials);
