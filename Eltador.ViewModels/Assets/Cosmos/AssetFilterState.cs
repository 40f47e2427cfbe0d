/*
 * Holds the category and search text a library list filters by. Setting either raises
 * PropertyChanged, which lets the list refilter through Matches.
 */
namespace Eltador.ViewModels.Assets.Cosmos;

/// <summary>What a library list is filtered by: a category (null: all) and a search text.</summary>
public partial class AssetFilterState : ObservableObject
{
    private Guid? _selectedCategory;
    private string? _searchText;

    public Guid? SelectedCategory
    {
        get => _selectedCategory;
        set => SetProperty(ref _selectedCategory, value);
    }

    public string? SearchText
    {
        get => _searchText;
        set => SetProperty(ref _searchText, value);
    }

    /// <summary>
    /// A null category passes every asset. The search text is trimmed and compared
    /// case-insensitively against any variant's name or description, so " chair " matches "Office
    /// Chair".
    /// </summary>
    public bool Matches(AssetViewModel asset) =>
        (SelectedCategory is null || asset.Category == SelectedCategory)
        && (string.IsNullOrWhiteSpace(SearchText)
            || asset.Variants.Any(variant => variant.Name.Contains(SearchText.Trim(), StringComparison.CurrentCultureIgnoreCase)
                                             || (variant.Description?.Contains(SearchText.Trim(), StringComparison.CurrentCultureIgnoreCase) ?? false)));
}
