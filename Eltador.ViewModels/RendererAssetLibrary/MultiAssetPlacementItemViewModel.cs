/*
 * Wraps a variant for the scatter list. The id, name and thumbnail are read through to the variant
 * on each access, while the source and the customization flag are fixed when the item is made.
 */
using Eltador.Cad.Assets;
using Eltador.ViewModels.Assets;

namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>A variant chosen for scatter placement, as its list shows it.</summary>
public partial class MultiAssetPlacementItemViewModel(VariantViewModel variantViewModel, AssetSourceType source)
{
    public VariantViewModel VariantViewModel { get; } = variantViewModel;
    public Guid VariantId => VariantViewModel.VariantId;
    public string Name => VariantViewModel.Name;
    public object? Thumbnail => VariantViewModel.Thumbnail;
    public AssetSourceType Source { get; } = source;
    public bool HasMaterialCustomization { get; init; }
}
