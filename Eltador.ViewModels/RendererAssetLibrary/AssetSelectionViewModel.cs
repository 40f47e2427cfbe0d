/*
 * Keeps one group per variant and source in step with the scene's selected placeholders. Each
 * selection change rebuilds the whole list, and the editor of the open group is then moved onto
 * the rebuilt group, kept, or dropped. Deselect, delete and reset hand their work to the scene's
 * asset model or to the groups.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Eltador.ViewModels.Assets;

namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>
/// The renderer asset library's selection: the selected placed assets grouped by asset variant, the
/// group opened for editing, and deselecting, deleting and resetting them.
/// </summary>
public class AssetSelectionViewModel : ObservableObject
{
    private readonly AssetsSceneModel _assets;
    private readonly AssetLibraryAssets? _libraryAssets;
    private AssetInstanceGroupEditingViewModel? _activeGroup;

    public AssetSelectionViewModel(EltadorScene scene, AssetLibraryAssets? libraryAssets = null)
    {
        _assets = scene.Assets;
        _libraryAssets = libraryAssets;
        // Every change to the scene's selection rebuilds the groups, and the constructor builds
        // them once for the current selection.
        _assets.SelectedAssetsChanged += OnSelectedAssetsChanged;
        UpdateGroups();
    }

    public ObservableCollection<AssetInstanceGroupViewModel> SelectedAssetGroups { get; } = [];

    public int SelectedAssetsCount => _assets.SelectedAssets.Count;

    /// <summary>Whether the panel shows the selection rather than the library.</summary>
    public bool CanModifySelection => SelectedAssetsCount > 0;

    public AssetInstanceGroupEditingViewModel? ActiveGroup
    {
        get => _activeGroup;
        private set
        {
            // SelectedAssetGroup is derived from the editor, so it is raised only when the editor
            // actually changes.
            if (SetProperty(ref _activeGroup, value))
            {
                RaisePropertyChanged(nameof(SelectedAssetGroup));
            }
        }
    }

    public AssetInstanceGroupViewModel? SelectedAssetGroup => ActiveGroup?.Group;

    /// <summary>
    /// Each call makes a new editor, even for the same group. The library entry is looked up by the
    /// group's key and is null without a library.
    /// </summary>
    public void EditGroup(AssetInstanceGroupViewModel? group) =>
        ActiveGroup = group is null ? null : new AssetInstanceGroupEditingViewModel(group, _assets, _libraryAssets?.Find(group.Key));

    public void DeselectAll() => _assets.SelectedAssets.Clear();

    /// <summary>
    /// The selection is copied into a new array, so the delete gets a fixed list rather than the
    /// live collection.
    /// </summary>
    public void DeleteAll() => _assets.InteractiveAssetDelete([.. _assets.SelectedAssets]);

    public void Deselect(AssetInstanceGroupViewModel group)
    {
        foreach (var instance in group.Instances)
        {
            _assets.SelectedAssets.Remove(instance);
        }
    }

    public void Delete(AssetInstanceGroupViewModel group) => _assets.InteractiveAssetDelete(group.Instances);

    public void ResetToDefault(AssetInstanceGroupViewModel group) => group.ResetCustomizations();

    public void ResetAllToDefault()
    {
        foreach (var group in SelectedAssetGroups.Where(g => g.IsEditable))
        {
            group.ResetCustomizations();
        }
    }

    /// <summary>After the edited group switched away from the variant, edits the group of its new variant.</summary>
    public void UpdateSelectionAssetGroup(Guid previousVariantId)
    {
        UpdateGroups();
        var variantId = ActiveGroup?.ActiveVariant.VariantId;
        // With no active group, variantId is null and differs from any Guid, so EditGroup gets
        // null and editing stays ended.
        if (variantId != previousVariantId)
        {
            EditGroup(SelectedAssetGroups.FirstOrDefault(g => g.Key.VariantId == variantId));
        }
    }

    private void OnSelectedAssetsChanged(object? sender, NotifyCollectionChangedEventArgs e) => UpdateGroups();

    private void UpdateGroups()
    {
        SelectedAssetGroups.Clear();
        // Only AssetPlaceholder items are grouped, and items sharing both variant id and source
        // form one group.
        foreach (var group in _assets.SelectedAssets.OfType<AssetPlaceholder>().GroupBy(a => new AssetModelKey(a.VariantId, a.Source)))
        {
            SelectedAssetGroups.Add(new AssetInstanceGroupViewModel(group.Key, [.. group]));
        }
        // While a variant switch runs, the edited group follows the variant it switches to.
        if (ActiveGroup is { } active)
        {
            // The groups are new objects, so the open one is found again by the variant its editor
            // shows. With no match, editing ends. An editor showing its own group's variant is
            // rebuilt on the new group; one showing another variant, as during a switch, is kept.
            var match = SelectedAssetGroups.FirstOrDefault(g => g.Key.VariantId == active.ActiveVariant.VariantId);
            if (match is null)
            {
                ActiveGroup = null;
            }
            else if (active.ActiveVariant.VariantId == active.Group.Key.VariantId)
            {
                EditGroup(match);
            }
        }
        RaisePropertyChanged(nameof(SelectedAssetsCount));
        RaisePropertyChanged(nameof(CanModifySelection));
    }
}
