namespace Eltador.ViewModels.Assets.Cosmos;

/// <summary>A library's content as last read: its assets and their categories.</summary>
public partial record AssetLibrarySnapshot(IReadOnlyList<AssetViewModel> Assets, IReadOnlyList<QueryGroupSnapshot> Categories)
{
    public int AllVariantsCount => Assets.Sum(asset => asset.Variants.Length);
}
