/*
 * Wires one document's material list, editor model, importer and two shared caches together. A
 * selection made in the list is stored in the selection cache. When the cache changes for this
 * document, or when the list finishes loading, the cached entry is selected in the list, and that
 * selection is passed on to the CAD. An import saves pending edits first and then selects the
 * imported material. Whenever the recently imported cache changes, the list entries are marked
 * again.
 */
using Eltador.Cad.Documents;
using Eltador.Cad.Materials;
using Eltador.ViewModels.Materials.ExchangeableExport;
using Eltador.ViewModels.Materials.ExchangeableImport;
using Eltador.ViewModels.Materials.Listing;

namespace Eltador.ViewModels.Materials;

/// <summary>
/// The material editor window of one document: its material list, the editor of the selected
/// material, and the import, export and naming of materials. The selection follows the selection
/// cache (the material the CAD asked to edit) and is kept in it.
/// </summary>
public class MaterialEditorWindowViewModel : ObservableObject
{
    private readonly ICadMaterials _materials;
    private readonly ICadDocument _document;
    private readonly IMaterialImporter _importer;
    private readonly IExchangeableMaterialExporter _exporter;
    private readonly IMaterialEntryProvider _entryProvider;
    private readonly ISelectedMaterialCache _selectedMaterialCache;
    private readonly RecentlyImportedMaterialCache _recentlyImported;

    public MaterialEditorWindowViewModel(ICadMaterials materials, ICadDocument document, IMaterialImporter importer,
        IExchangeableMaterialExporter exporter, IMaterialEntryProvider entryProvider, ISelectedMaterialCache selectedMaterialCache,
        RecentlyImportedMaterialCache recentlyImported)
    {
        _materials = materials;
        _document = document;
        _importer = importer;
        _exporter = exporter;
        _entryProvider = entryProvider;
        _selectedMaterialCache = selectedMaterialCache;
        _recentlyImported = recentlyImported;
        MaterialListModel = new MaterialListViewModel(materials, document);
        MaterialEditorModel = new DocumentMaterialEditorModel(MaterialListModel, importer, materials);
        MaterialListModel.PropertyChanged += (_, e) =>
        {
            // Writes to the cache only when its material differs, so a selection that came from
            // the cache does not raise another cache change.
            if (e.PropertyName == nameof(MaterialListViewModel.SelectedEntry) && MaterialListModel.SelectedEntry is { } entry
                && _selectedMaterialCache.GetSelectedMaterial(_document)?.Material != entry.Material)
            {
                _selectedMaterialCache.SetSelectedMaterial(_document, entry);
            }
        };
        selectedMaterialCache.SelectedMaterialChanged += OnSelectedMaterialChanged;
        recentlyImported.CacheChanged += (_, _) => MarkRecentlyImported();
        // The cached selection is applied once loading ends, so entries exist to select; it runs
        // on the captured UI context when there is one.
        MaterialListModel.LoadTask.ContinueWith(_ => ApplyCachedSelectionAsync(), SynchronizationContext.Current is null ? TaskScheduler.Default : TaskScheduler.FromCurrentSynchronizationContext());
    }

    public MaterialListViewModel MaterialListModel { get; }

    public DocumentMaterialEditorModel MaterialEditorModel { get; }

    public Task SaveAsync() => MaterialEditorModel.SaveAsync();

    /// <summary>Writes the selected material into a material package.</summary>
    public Task ExportMaterialAsync(string packagePath) =>
        MaterialListModel.SelectedEntry is { } entry
            ? _exporter.ExportAsync(entry.Material, packagePath)
            : throw new InvalidOperationException("No material is selected.");

    /// <summary>Imports a material package under the name (a material of that name takes its settings) and selects it.</summary>
    public async Task<MaterialImportOutcome> TryImportMaterialAsync(string packagePath, string materialName, Func<string, bool> confirmTextureOverwrite)
    {
        // Pending deferred edits are written before the import, because the import can overwrite
        // the settings of a material with the same name.
        await MaterialEditorModel.SaveAsync();
        var outcome = await _importer.ImportPackageAsync(packagePath, materialName, confirmTextureOverwrite);
        if (outcome.MaterialEntryId is { } id)
        {
            // SelectMaterial does nothing if the list has no entry for that material yet.
            MaterialListModel.SelectMaterial(id.Material);
        }
        return outcome;
    }

    public Task<string> SanitizeMaterialNameAsync(string materialName) => _materials.SanitizeMaterialNameAsync(materialName);

    public Task<MaterialNameValidationResult> ValidateMaterialNameAsync(string materialName) => _materials.ValidateMaterialNameAsync(_document, materialName);

    private void OnSelectedMaterialChanged(object? sender, ICadDocument document)
    {
        // Before loading ends, the load continuation applies the selection instead.
        if (document == _document && MaterialListModel.LoadTask.IsCompleted)
        {
            _ = ApplyCachedSelectionAsync();
        }
    }

    /// <summary>Selects the cached material, found by name when the CAD handed another object for it.</summary>
    private async Task ApplyCachedSelectionAsync()
    {
        // Nothing to do when no selection is cached or the list already shows that material.
        if (_selectedMaterialCache.GetSelectedMaterial(_document) is not { } cached || MaterialListModel.SelectedEntry?.Material == cached.Material)
        {
            return;
        }
        // Matches by object first. Failing that, it looks up the cached name, ignoring case, and
        // matches the object found, as when the CAD hands over a different object for the same
        // material. An entry that is not in the list is left unselected.
        var listed = MaterialListModel.MaterialEntries.FirstOrDefault(e => e.Material == cached.Material)
            ?? (await _entryProvider.FindAsync(cached.Name) is { } found ? MaterialListModel.MaterialEntries.FirstOrDefault(e => e.Material == found.Material) : null);
        if (listed is not null)
        {
            MaterialListModel.SelectEntry(listed);
        }
    }

    private void MarkRecentlyImported()
    {
        foreach (var entry in MaterialListModel.MaterialEntries)
        {
            // Every entry is set, so marks from the previous import are cleared too; ids compare
            // by material, since MaterialEntryId is a record.
            entry.RecentlyImported = _recentlyImported.Contains(entry.Id);
        }
    }
}
