using Eltador.ViewModels.Assets;

namespace Eltador.ViewModels;

public partial class AssetsSceneModel
{
    /// <summary>Puts an asset in the scene: its creation becomes a pending change.</summary>
    public void AddPlacedAsset(AssetPlaceholder asset) => AddPendingChange(new CreateAssetOperation(asset));
}
