/*
 * Load fills the dialog for one asset. It groups the families by category, sorts the groups and
 * the families within each by name in the current culture, clears the chosen family and selects
 * the first group. The visible list is recomputed from the group and the filter whenever either
 * changes.
 */
using Eltador.Cad.Assets;
using Eltador.Cad.Documents;

namespace Eltador.ViewModels.Revit;

/// <summary>
/// Picks the family an asset is linked to: the families grouped by category, the selected group's
/// families whose name contains the filter, and the one selected. Without an open document nothing
/// can be linked.
/// </summary>
public class LinkFamilyToAssetViewModel(ICadDocuments cadDocuments) : ObservableObject
{
    private LinkFamilyToAssetGroupViewModel[] _familyGroups = [];
    private LinkFamilyToAssetGroupViewModel? _selectedFamilyGroup;
    private LinkFamilyToAssetItemViewModel? _selectedFamilyItem;
    private string _filter = string.Empty;

    public string? AssetName { get; private set; }

    public byte[]? AssetThumbnail { get; private set; }

    public bool IsDocumentOpen => cadDocuments.ActiveDocument is { IsClosed: false };

    public LinkFamilyToAssetGroupViewModel[] FamilyGroups
    {
        get => _familyGroups;
        private set => SetProperty(ref _familyGroups, value);
    }

    public LinkFamilyToAssetGroupViewModel? SelectedFamilyGroup
    {
        get => _selectedFamilyGroup;
        set
        {
            if (SetProperty(ref _selectedFamilyGroup, value))
            {
                RaisePropertyChanged(nameof(FamilyItems));
            }
        }
    }

    public string Filter
    {
        get => _filter;
        set
        {
            // A null filter is stored as empty, and an empty filter matches every family.
            if (SetProperty(ref _filter, value ?? string.Empty))
            {
                RaisePropertyChanged(nameof(FamilyItems));
            }
        }
    }

    /// <summary>
    /// Recomputed on each read, ignoring case; with no group selected the list is empty.
    /// </summary>
    public LinkFamilyToAssetItemViewModel[] FamilyItems =>
        SelectedFamilyGroup?.Items.Where(i => i.Name.Contains(Filter, StringComparison.CurrentCultureIgnoreCase)).ToArray() ?? [];

    public LinkFamilyToAssetItemViewModel? SelectedFamilyItem
    {
        get => _selectedFamilyItem;
        set => SetProperty(ref _selectedFamilyItem, value);
    }

    public void Load(AssetReference assetReference, IEnumerable<FamilyWithLinkedAsset> familyItems)
    {
        AssetName = assetReference.Name;
        AssetThumbnail = assetReference.Thumbnail;
        RaisePropertyChanged(nameof(AssetName));
        RaisePropertyChanged(nameof(AssetThumbnail));
        // These properties have no change notification of their own, so they are raised here.
        // IsDocumentOpen is read live from the CAD documents.
        RaisePropertyChanged(nameof(IsDocumentOpen));
        FamilyGroups = familyItems
            .GroupBy(f => f.Family.Category)
            .OrderBy(g => g.Key, StringComparer.CurrentCulture)
            .Select(g => new LinkFamilyToAssetGroupViewModel(g.Key,
                g.OrderBy(f => f.Family.Name, StringComparer.CurrentCulture).Select(f => new LinkFamilyToAssetItemViewModel(f)).ToArray()))
            .ToArray();
        // The chosen family is cleared before the group changes, so nothing from the previous
        // asset stays selected. With no families the group becomes null.
        SelectedFamilyItem = null;
        SelectedFamilyGroup = FamilyGroups.FirstOrDefault();
    }
}
