using Eltador.Cad.Assets;
using Eltador.SceneModel;
using GlmSharp;

namespace Eltador.ViewModels.Assets;

/// <summary>
/// An asset variant being placed in the renderer's scene, before the placement is applied to the CAD
/// model, or an asset placed in the renderer's world.
/// </summary>
public partial class AssetPlaceholder : InteractiveSceneItem
{
    public AssetPlaceholder(AssetsSceneModel owner, AssetSourceType source, Guid variantId, string name)
        : this(owner.NextItemId(), source, variantId, name, false)
    {
    }

    /// <summary>A placed asset of the renderer's world, named by its flat-world instance id (the id the CAD's asset operations take).</summary>
    public AssetPlaceholder(long instanceId, AssetSourceType source, Guid variantId, string name)
        : this(instanceId, source, variantId, name, true)
    {
    }

    private AssetPlaceholder(long id, AssetSourceType source, Guid variantId, string name, bool isPlaced)
        : base(id, name)
    {
        Source = source;
        VariantId = variantId;
        IsPlaced = isPlaced;
    }

    public AssetSourceType Source { get; }
    public Guid VariantId { get; }

    /// <summary>Whether the asset stands in the CAD model (its id is its flat-world instance id), rather than waiting to be created.</summary>
    public bool IsPlaced { get; }

    /// <summary>The proxy mesh that stands for the asset in the CAD model.</summary>
    public AssetOutline Outline { get; init; } = new();

    /// <summary>Where the renderer put the placeholder (renderer space, metres, Y up).</summary>
    public dmat4 Transformation { get; set; } = dmat4.Identity;

    /// <summary>The asset's own materials, as the renderer draws it.</summary>
    public IReadOnlyList<Material> Materials { get; init; } = [];

    /// <summary>The diffuse colours the user gave this instance's materials in place of their own, by material name.</summary>
    public Dictionary<string, dvec3> CustomColors { get; } = [];
}
