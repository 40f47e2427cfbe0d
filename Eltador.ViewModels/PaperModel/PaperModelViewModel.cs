/*
 * Holds the paper-model filter state and pushes each change to the renderer through
 * RendererSettingsSetter under the three setting names below. The inversion flag and the category
 * flags live in the settings store; the picked assets and the search live only in this object.
 * SelectedAssets stores one immutable entry per variant. To change the object ids of a variant,
 * the code replaces that entry, which fires CollectionChanged, so the renderer selection is
 * rebuilt. The search filters the document assets that LoadDocumentAssetsAsync last loaded.
 */
using System.Collections.ObjectModel;
using Eltador.EltadorSettings;
using Eltador.Renderer;

namespace Eltador.ViewModels.PaperModel;

/// <summary>
/// The paper model's filter: the categories kept in colour (or, inverted, the only ones made white)
/// and the assets picked one by one. Every change reaches the renderer.
/// </summary>
public class PaperModelViewModel : ObservableObject
{
    /// <summary>
    /// Setting names passed to the renderer: the category flags, the inversion flag and the flat
    /// list of picked object ids.
    /// </summary>
    public const string RendererCategories = "r_paperModelCategories";
    public const string RendererInverted = "r_paperModelInverted";
    public const string RendererSelection = "r_paperModelSelection";

    private readonly ISettingsData _settingsData;
    private readonly RendererSettingsSetter _rendererSettingsSetter;
    /// <summary>
    /// Written only by UpdateFilteredAssets. Views see it through the read-only FilteredAssets
    /// wrapper.
    /// </summary>
    private readonly ObservableCollection<PaperModelAssetViewModel> _filteredAssets = [];
    /// <summary>
    /// The full asset list of the document that the search scans. It also supplies the name,
    /// category and preview when a new variant is picked.
    /// </summary>
    private IReadOnlyList<PaperModelAssetViewModel> _documentAssets = [];
    private string _searchText = string.Empty;
    private bool _isLoadingAssets;

    public PaperModelViewModel(ISettingsDataProvider settingsDataProvider, RendererSettingsSetter rendererSettingsSetter)
    {
        _settingsData = settingsDataProvider.CurrentSettingsData;
        _rendererSettingsSetter = rendererSettingsSetter;
        FilteredAssets = new ReadOnlyObservableCollection<PaperModelAssetViewModel>(_filteredAssets);
        // On any add, remove, replace or clear, the renderer gets every picked object id flattened
        // into one array. For example, entries [a, b] and [c] send [a, b, c].
        SelectedAssets.CollectionChanged += (_, _) =>
        {
            RaisePropertyChanged(nameof(HasSelectedAssets));
            _rendererSettingsSetter.Set(RendererSelection, SelectedAssets.SelectMany(a => a.PersistentIds).ToArray());
        };
    }

    /// <summary>The picked assets, one entry a variant.</summary>
    public ObservableCollection<PaperModelAssetViewModel> SelectedAssets { get; } = [];

    public bool HasSelectedAssets => SelectedAssets.Count > 0;

    /// <summary>The document's assets whose name holds the search text.</summary>
    public ReadOnlyObservableCollection<PaperModelAssetViewModel> FilteredAssets { get; }

    public bool HasFilteredAssets => _filteredAssets.Count > 0;

    public bool IsLoadingAssets
    {
        get => _isLoadingAssets;
        private set => SetProperty(ref _isLoadingAssets, value);
    }

    public string SearchText
    {
        get => _searchText;
        set
        {
            // Null is stored as an empty string. The list is filtered again only if the text
            // actually changed.
            if (SetProperty(ref _searchText, value ?? string.Empty))
            {
                UpdateFilteredAssets();
            }
        }
    }

    public bool IsFilterInverted
    {
        // Read from the settings store on each access. The setter writes the store, the renderer
        // and the change event in that order.
        get => _settingsData.GetValue<Setting.PaperModelFilterInverted, bool>();
        set
        {
            _settingsData.SetValue<Setting.PaperModelFilterInverted, bool>(value);
            _rendererSettingsSetter.Set(RendererInverted, value);
            RaisePropertyChanged();
        }
    }

    public bool IsVegetationCategorySelected
    {
        get => IsCategorySelected(PaperModelFilterCategories.Vegetation);
        set => SetCategorySelected(PaperModelFilterCategories.Vegetation, value);
    }

    public bool IsPeopleCategorySelected
    {
        get => IsCategorySelected(PaperModelFilterCategories.People);
        set => SetCategorySelected(PaperModelFilterCategories.People, value);
    }

    public bool IsVehiclesCategorySelected
    {
        get => IsCategorySelected(PaperModelFilterCategories.Vehicles);
        set => SetCategorySelected(PaperModelFilterCategories.Vehicles, value);
    }

    public bool IsFurnitureCategorySelected
    {
        get => IsCategorySelected(PaperModelFilterCategories.Furniture);
        set => SetCategorySelected(PaperModelFilterCategories.Furniture, value);
    }

    /// <summary>Takes the document's assets the search looks through (while they load, the search shows it).</summary>
    public async Task LoadDocumentAssetsAsync(Func<Task<IReadOnlyList<PaperModelAssetViewModel>>> load)
    {
        // The finally resets the loading flag even if load throws. In that case the exception
        // propagates, UpdateFilteredAssets is skipped, and the earlier asset list stays.
        IsLoadingAssets = true;
        try
        {
            _documentAssets = await load();
        }
        finally
        {
            IsLoadingAssets = false;
        }
        UpdateFilteredAssets();
    }

    /// <summary>Adds the objects to the variant's entry (a new entry for a new variant).</summary>
    public void AddAssetSelection(string variantId, IReadOnlyList<string> persistentIds)
    {
        var index = IndexOfSelected(variantId);
        // Name, category and preview come from the variant's current entry, or else from the
        // document assets. A variant found in neither gets its id as its name and the category
        // None.
        var known = index >= 0 ? SelectedAssets[index] : _documentAssets.FirstOrDefault(a => a.VariantId == variantId);
        // Union keeps the first order and drops duplicates. Existing [a, b] plus [b, c] gives [a,
        // b, c].
        var ids = (index >= 0 ? SelectedAssets[index].PersistentIds : []).Union(persistentIds).ToList();
        var entry = new PaperModelAssetViewModel(variantId, known?.VariantName ?? variantId, known?.Category ?? PaperModelFilterCategories.None, ids, known?.PreviewImage);
        if (index >= 0)
        {
            // Replacing the entry, rather than changing its list, raises CollectionChanged, so the
            // renderer selection is sent again.
            SelectedAssets[index] = entry;
        }
        else
        {
            SelectedAssets.Add(entry);
        }
    }

    /// <summary>Takes the objects out of the variant's entry; the entry goes when none is left.</summary>
    public void RemoveAssetSelection(string variantId, IReadOnlyList<string> persistentIds)
    {
        // A variant that is not picked is ignored.
        var index = IndexOfSelected(variantId);
        if (index < 0)
        {
            return;
        }
        var entry = SelectedAssets[index];
        // Except also drops duplicates. If every id is removed, the whole entry goes.
        var ids = entry.PersistentIds.Except(persistentIds).ToList();
        if (ids.Count == 0)
        {
            SelectedAssets.RemoveAt(index);
        }
        else
        {
            SelectedAssets[index] = new PaperModelAssetViewModel(variantId, entry.VariantName, entry.Category, ids, entry.PreviewImage);
        }
    }

    public void ClearAssetSelection() => SelectedAssets.Clear();

    /// <summary>
    /// Only entries whose category equals the given value exactly count.
    /// </summary>
    public bool HasAnyAssetsSelected(PaperModelFilterCategories category) => SelectedAssets.Any(a => a.Category == category);

    private int IndexOfSelected(string variantId)
    {
        for (var i = 0; i < SelectedAssets.Count; i++)
        {
            if (SelectedAssets[i].VariantId == variantId)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Categories are stored as the int value of the flags enum.
    /// </summary>
    private bool IsCategorySelected(PaperModelFilterCategories category) =>
        ((PaperModelFilterCategories)_settingsData.GetValue<Setting.PaperModelCategories, int>()).HasFlag(category);

    /// <summary>Dropping a category also drops the picked assets of it.</summary>
    private void SetCategorySelected(PaperModelFilterCategories category, bool isSelected, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        var categories = (PaperModelFilterCategories)_settingsData.GetValue<Setting.PaperModelCategories, int>();
        // For example, with Vegetation|People (3) stored, clearing People gives 3 & ~2 = 1, which
        // leaves Vegetation.
        categories = isSelected ? categories | category : categories & ~category;
        _settingsData.SetValue<Setting.PaperModelCategories, int>((int)categories);
        // The settings store is written first, then the renderer gets the new flags.
        _rendererSettingsSetter.Set(RendererCategories, categories);
        if (!isSelected)
        {
            // ToList copies the matches, because removing from SelectedAssets while enumerating it
            // would throw. Each removal resends the renderer selection through the
            // CollectionChanged handler.
            foreach (var asset in SelectedAssets.Where(a => a.Category == category).ToList())
            {
                SelectedAssets.Remove(asset);
            }
        }
        // CallerMemberName fills in the Is…CategorySelected property that called this method.
        RaisePropertyChanged(propertyName);
    }

    private void UpdateFilteredAssets()
    {
        _filteredAssets.Clear();
        // An empty search keeps every asset. Otherwise names are matched by substring, ignoring
        // case under the current culture.
        foreach (var asset in _documentAssets.Where(a => string.IsNullOrEmpty(_searchText) || a.VariantName.Contains(_searchText, StringComparison.CurrentCultureIgnoreCase)))
        {
            _filteredAssets.Add(asset);
        }
        RaisePropertyChanged(nameof(HasFilteredAssets));
    }
}
