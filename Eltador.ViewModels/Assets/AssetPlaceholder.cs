using Eltador.Cad.Assets;
using GlmSharp;

namespace Eltador.ViewModels.Assets;

/// <summary>An asset variant being placed in the renderer's scene, before the placement is applied to the CAD model.</summary>
public partial class AssetPlaceholder(AssetsSceneModel owner, AssetSourceType source, Guid variantId, string name)
    : InteractiveSceneItem(owner.NextItemId(), name)
{
    public AssetSourceType Source { get; } = source;
    public Guid VariantId { get; } = variantId;

    /// <summary>The proxy mesh that stands for the asset in the CAD model.</summary>
    public AssetOutline Outline { get; init; } = new();

    /// <summary>Where the renderer put the placeholder (renderer space, metres, Y up).</summary>
    public dmat4 Transformation { get; set; } = dmat4.Identity;
}
