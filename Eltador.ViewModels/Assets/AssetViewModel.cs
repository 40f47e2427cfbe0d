using Eltador.Cad.Assets;

namespace Eltador.ViewModels.Assets;

/// <summary>An asset of a library with its variants; the first variant is the default one.</summary>
public partial class AssetViewModel(Guid assetId, AssetSourceType source, Guid? category, VariantViewModel[] variants) : ObservableObject
{
    public Guid AssetId { get; } = assetId;
    public AssetSourceType Source { get; } = source;
    public Guid? Category { get; } = category;
    public VariantViewModel[] Variants { get; } = variants;
    public VariantViewModel DefaultVariant => Variants[0];
    public string Name => DefaultVariant.Name;
    public IAssetStaticData StaticData => DefaultVariant.StaticData;
}
