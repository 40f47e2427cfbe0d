using Eltador.Cad.Assets;

namespace Eltador.ViewModels.Assets;

/// <summary>The assets the asset libraries last read, by source: where a placed variant's asset, with its other variants, is found.</summary>
public class AssetLibraryAssets
{
    private readonly Dictionary<AssetSourceType, IReadOnlyList<AssetViewModel>> _assets = [];

    public void Update(AssetSourceType source, IReadOnlyList<AssetViewModel> assets)
    {
        lock (_assets)
        {
            _assets[source] = assets;
        }
    }

    /// <summary>The asset holding the variant; null when no library of its source read it.</summary>
    public AssetViewModel? Find(AssetModelKey key)
    {
        lock (_assets)
        {
            return _assets.GetValueOrDefault(key.Source)?.FirstOrDefault(asset => asset.Variants.Any(variant => variant.VariantId == key.VariantId));
        }
    }
}
