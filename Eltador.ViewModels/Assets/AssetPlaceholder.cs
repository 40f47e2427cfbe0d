using Eltador.Cad.Assets;

namespace Eltador.ViewModels.Assets;

/// <summary>An asset variant being placed in the renderer's scene, before the placement is applied to the CAD model.</summary>
public partial class AssetPlaceholder(AssetsSceneModel owner, AssetSourceType source, Guid variantId, string name)
    : InteractiveSceneItem(owner.NextItemId(), name)
{
    public AssetSourceType Source { get; } = source;
    public Guid VariantId { get; } = variantId;
}
