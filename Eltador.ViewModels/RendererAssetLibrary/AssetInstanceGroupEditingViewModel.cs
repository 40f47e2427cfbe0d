using Eltador.ViewModels.Assets;

namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>
/// One group of the selection opened for editing: its variant can be switched (each instance is
/// replaced by one of the chosen variant, as pending changes) and its material customizations reset.
/// </summary>
public class AssetInstanceGroupEditingViewModel : ObservableObject
{
    private readonly AssetsSceneModel _assets;
    private VariantViewModel? _selectedVariant;

    /// <param name="asset">The group's asset as the asset library knows it, with its variants; null when no library read it (the group's own variant is then the only one).</param>
    public AssetInstanceGroupEditingViewModel(AssetInstanceGroupViewModel group, AssetsSceneModel assets, AssetViewModel? asset = null)
    {
        Group = group;
        _assets = assets;
        Variants = asset?.Variants ?? [new VariantViewModel(group.Key.VariantId, group.Asset.Name, null, null, false, new GroupStaticData(group.Asset.Name))];
        ActiveVariant = Variants.First(variant => variant.VariantId == group.Key.VariantId);
        _selectedVariant = ActiveVariant;
    }

    public AssetInstanceGroupViewModel Group { get; }

    public IReadOnlyList<VariantViewModel> Variants { get; }

    /// <summary>The variant the group's instances are.</summary>
    public VariantViewModel ActiveVariant { get; private set; }

    public VariantViewModel? SelectedVariant
    {
        get => _selectedVariant;
        set => SetProperty(ref _selectedVariant, value);
    }

    public IEnumerable<IAssetMaterialCustomizationViewModel> MaterialCustomizations => Group.MaterialCustomizations;

    public bool AnyAssetsCustomized => Group.AnyAssetsCustomized;

    /// <summary>The variant all instances share; null if they differ.</summary>
    public Guid? GetInstanceVariantId()
    {
        var ids = Group.Instances.Select(i => i.VariantId).Distinct().ToArray();
        return ids.Length == 1 ? ids[0] : null;
    }

    /// <summary>Replaces each instance by one of the selected variant where it stands, and selects the new instances.</summary>
    public async Task SwitchVariantAsync()
    {
        if (SelectedVariant is not { } variant || variant.VariantId == ActiveVariant.VariantId)
        {
            return;
        }
        var outline = await variant.StaticData.GetOutlineAsync(variant.VariantId);
        ActiveVariant = variant;
        RaisePropertyChanged(nameof(ActiveVariant));
        foreach (var instance in Group.Instances)
        {
            var replacement = new AssetPlaceholder(_assets, instance.Source, variant.VariantId, variant.Name) { Outline = outline, Transformation = instance.Transformation };
            _assets.AddPlacedAsset(replacement);
            _assets.SelectedAssets.Add(replacement);
        }
        _assets.InteractiveAssetDelete(Group.Instances);
    }

    public void ResetCustomizations()
    {
        Group.ResetCustomizations();
        RaisePropertyChanged(nameof(AnyAssetsCustomized));
    }

    private sealed class GroupStaticData(string name) : IAssetStaticData
    {
        public string GetName(Guid variantId) => name;

        public Task<Eltador.Cad.Assets.AssetOutline> GetOutlineAsync(Guid variantId) => Task.FromResult(new Eltador.Cad.Assets.AssetOutline());
    }
}
