using Eltador.ViewModels.Assets;
using GlmSharp;

namespace Eltador.ViewModels;

public partial class AssetsSceneModel
{
    /// <summary>Puts an asset in the scene: its creation becomes a pending change.</summary>
    public void AddPlacedAsset(AssetPlaceholder asset) => AddPendingChange(new CreateAssetOperation(asset));

    /// <summary>
    /// Selects the placed asset the renderer found under a click, or none (null): with <paramref name="add"/> it joins
    /// the selection, otherwise it replaces it. An asset already selected or changed is taken as the scene holds it; a
    /// deleted one is gone.
    /// </summary>
    public void SelectPlacedAsset(AssetPlaceholder? asset, bool add)
    {
        var changes = PendingChanges;
        var item = asset is null ? null : SelectedAssets.Concat(changes.Select(c => c.Item)).OfType<AssetPlaceholder>()
            .FirstOrDefault(a => a.IsPlaced && a.Id == asset.Id) ?? asset;
        if (changes.Any(c => c is DeleteAssetOperation && c.Item == item))
        {
            item = null;
        }
        if (!add)
        {
            foreach (var selected in SelectedAssets.Where(s => s != item).ToArray())
            {
                SelectedAssets.Remove(selected);
            }
        }
        if (item is not null && !SelectedAssets.Contains(item))
        {
            SelectedAssets.Add(item);
        }
    }

    /// <summary>Gives an asset of the scene a new transformation (renderer space); for a placed asset it is a pending modification.</summary>
    public void TransformAsset(AssetPlaceholder asset, dmat4 transformation)
    {
        var original = asset.Transformation;
        asset.Transformation = transformation;
        if (asset.IsPlaced && !PendingChanges.Any(c => c is ModifyAssetOperation && c.Item == asset))
        {
            AddPendingChange(new ModifyAssetOperation(asset, original));
        }
    }

    /// <summary>Moves the selected assets by an offset (renderer space, metres).</summary>
    public void MoveSelectedAssets(dvec3 offset)
    {
        foreach (var asset in SelectedAssets.OfType<AssetPlaceholder>().ToArray())
        {
            TransformAsset(asset, dmat4.Translate(offset) * asset.Transformation);
        }
    }
}
