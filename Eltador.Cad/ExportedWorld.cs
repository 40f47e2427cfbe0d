/*
 * The exported world: a tree of instances of definitions whose content is geometry, a light, a
 * sound or an asset, with the materials the faces name. Values compare by content; changes make
 * new values (with).
 */
using Eltador.Cad.Assets;
using GlmSharp;

namespace Eltador.Cad.ExportedWorld;

/// <summary>The id of an exported element: the host's own id (an entity id, a string, …) wrapped.</summary>
public readonly record struct ExportId(object? Id)
{
    public static ExportId SpecialRootDefinition { get; } = new("Eltador.RootDefinition");
    public static ExportId SpecialRootInstance { get; } = new("Eltador.RootInstance");

    public bool HasValue => Id != null;

    public override string ToString() => Id?.ToString() ?? string.Empty;
}

/// <summary>The id of the n-th scattered copy of a definition.</summary>
public readonly record struct SkatteredInstanceId(ExportId DefinitionId, int Index);

public record ExportedWorld
{
    public ExportedModelInstance Geometry { get; init; } = null!;
    public WorldGraphMaterials Materials { get; init; } = new(new Dictionary<ExportId, WorldGraphMaterial>());
}

public record ExportedModelInstance
{
    public ExportId Id { get; init; }
    public string[] PersistentId { get; init; } = [];
    public string[] SceneHierarchyPath { get; init; } = [];
    public ExportId GroupId { get; init; }
    public ExportedModelDefinition Definition { get; init; } = null!;
    public ExportId FrontMaterial { get; init; }
    public ExportId BackMaterial { get; init; }
    public ExportId Layer { get; init; }
    public string? LayerName { get; init; }
    public dmat4 Transformation { get; init; } = dmat4.Identity;
    public bool IsLayerVisible { get; init; }
    public bool IsVisible { get; init; }
    public bool IsReadonly { get; init; }
    public FamilyClass? FamilyClass { get; init; }
    public string? AssetParametricOptionsData { get; init; }
}

public record ExportedModelDefinition
{
    public ExportId Id { get; init; }
    public ExportedModelContent? Content { get; init; }
    public ExportedModelInstance[] SubInstances { get; init; } = [];
}

/// <summary>What a definition holds: its faces (none for lights, sounds and assets), and what the kind adds.</summary>
public abstract record ExportedModelContent
{
    public ExportedFace[] Faces { get; init; } = [];
}

public record ExportedGeometry : ExportedModelContent
{
    public BillboardConfiguration BillboardConfiguration { get; init; }
}

/// <summary>Geometry read from another model file, with the materials it brings.</summary>
public record ExportedGeometryFromExternalDocument : ExportedGeometry
{
    public string? FileName { get; init; }
    public IReadOnlyDictionary<ExportId, WorldGraphMaterial> Materials { get; init; } = new Dictionary<ExportId, WorldGraphMaterial>();
}

public record ExportedAsset : ExportedModelContent
{
    public Guid Id { get; init; }
    public AssetSourceType Source { get; init; }
}

public record ExportedLight : ExportedModelContent
{
    public string? Name { get; init; }
    public double Intensity { get; init; }
    public bool IsApproximationOfCadLight { get; init; }
}

public record ExportedPointLight : ExportedLight
{
    public double LightSourceRadius { get; init; }
}

public record ExportedSpotLight : ExportedLight
{
    public double BeamAngle { get; init; }
}

public record ExportedIesLight : ExportedLight
{
    public string? IesFile { get; init; }
    public byte[]? IesFileContent { get; init; }
}

public record ExportedLinearLight : ExportedLight
{
    public double Length { get; init; }
}

public record ExportedRectangularLight : ExportedLight
{
    public double Length { get; init; }
    public double Width { get; init; }
}

public record ExportedDiskLight : ExportedLight
{
    public double LightSourceRadius { get; init; }
}

public record ExportedSound : ExportedModelContent
{
    public double Volume { get; init; }
    public double DistanceAtFullVolume { get; init; }
    public double DistanceAtZeroVolume { get; init; }
    public string? SoundFile { get; init; }
}

public record ExportedFace
{
    public ExportId Id { get; init; }
    public vec3[] Points { get; init; } = [];
    public vec3[] Normals { get; init; } = [];
    public int[] TriangleIndices { get; init; } = [];
    public vec2[]? UvsFront { get; init; }
    public vec2[]? UvsBack { get; init; }
    public ExportId MaterialFront { get; init; }
    public ExportId MaterialBack { get; init; }
    public ExportId Layer { get; init; }
    public bool IsLayerVisible { get; init; }
    public bool IsVisible { get; init; }
}

/// <summary>None (Off); CameraFacingBillboard (Screen): the geometry turns to face the camera; with shadows (Fixed): its shadow faces the sun too.</summary>
public enum BillboardConfiguration
{
    None,
    Off = None,
    CameraFacingBillboard,
    Screen = CameraFacingBillboard,
    CameraFacingBillboardWithShadows,
    Fixed = CameraFacingBillboardWithShadows,
}

public enum FamilyClass
{
    Terrain,
    Ungrouped,
}

public static class ExportedLightHelper
{
    public enum ExportedLightType
    {
        Light,
        Point,
        Spot,
        Ies,
        Linear,
        Rectangular,
        Disk,
    }

    /// <summary>The name a light gets from its kind and its persistent id, e.g. "Spot light 42".</summary>
    public static string GetDefaultName(ExportedLightType type, string persistentId) =>
        type == ExportedLightType.Light ? $"Light {persistentId}" : $"{type} light {persistentId}";
}
