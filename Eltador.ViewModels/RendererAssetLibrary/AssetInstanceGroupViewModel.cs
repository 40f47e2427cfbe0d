using System.Collections.ObjectModel;
using Eltador.Cad.Assets;
using Eltador.ViewModels.Assets;
using SkiaSharp;

namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>The selected placed assets of one asset variant, shown as one tile of the selection.</summary>
public class AssetInstanceGroupViewModel : ObservableObject
{
    public AssetInstanceGroupViewModel(AssetModelKey key, IReadOnlyList<AssetPlaceholder> instances)
    {
        Key = key;
        Instances = instances;
        Asset = new AssetInstanceGroupAsset(this, instances[0].LogDescription);
        foreach (var material in instances[0].Materials)
        {
            MaterialCustomizations.Add(new AssetMaterialCustomizationViewModel(material, instances));
        }
    }

    public AssetModelKey Key { get; }

    public IReadOnlyList<AssetPlaceholder> Instances { get; }

    public int Count => Instances.Count;

    public AssetInstanceGroupAsset Asset { get; }

    /// <summary>The materials of the group the user changed or can change.</summary>
    public ObservableCollection<IAssetMaterialCustomizationViewModel> MaterialCustomizations { get; } = [];

    /// <summary>Assets streamed from the online catalogue can be placed but not changed.</summary>
    public bool IsEditable => Key.Source != AssetSourceType.Remote;

    public bool AnyAssetsCustomized => MaterialCustomizations.Any(c => c.IsCustomized || c.IsMultiValue);

    public void ResetCustomizations()
    {
        foreach (var customization in MaterialCustomizations)
        {
            customization.ResetData();
        }
        RaisePropertyChanged(nameof(AnyAssetsCustomized));
    }
}

/// <summary>The asset of a group as its tile shows it.</summary>
public class AssetInstanceGroupAsset(AssetInstanceGroupViewModel group, string name)
{
    public string Name { get; } = name;

    public SKBitmap? Thumbnail => null;

    /// <summary>Placed assets carry no thumbnail to wait for.</summary>
    public bool IsThumbnailLoaded => true;

    public bool IsCustomized => group.AnyAssetsCustomized;
}
