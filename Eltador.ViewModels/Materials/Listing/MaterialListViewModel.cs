using System.Collections.ObjectModel;
using Eltador.Cad.Documents;
using Eltador.Cad.Materials;

namespace Eltador.ViewModels.Materials.Listing;

/// <summary>
/// The materials of a document: loaded from the CAD, kept in step with its added, removed and
/// changed materials, and the selected one handed to the CAD.
/// </summary>
public class MaterialListViewModel : ObservableObject
{
    private readonly ICadMaterials _materials;
    private readonly ICadDocument _document;
    private MaterialEntry? _selectedEntry;

    public MaterialListViewModel(ICadMaterials materials, ICadDocument document)
    {
        _materials = materials;
        _document = document;
        materials.MaterialAdded += (_, e) => Add(e.Material);
        materials.MaterialRemoved += (_, e) => Remove(e.Material);
        materials.MaterialChanged += (_, e) => Find(e.Material)?.Refresh();
        LoadTask = LoadAsync();
    }

    public ObservableCollection<MaterialEntry> MaterialEntries { get; } = [];

    public Task LoadTask { get; }

    public MaterialEntry? SelectedEntry
    {
        get => _selectedEntry;
        private set => SetProperty(ref _selectedEntry, value);
    }

    /// <summary>Raised when an entry is selected, so the list can bring it into view.</summary>
    public event EventHandler<MaterialEntry>? MaterialEntrySelected;

    /// <summary>Whether the entry's material is still one of the document's.</summary>
    public bool MaterialEntryExists(MaterialEntry entry) => MaterialEntries.Contains(entry);

    public void SelectEntry(MaterialEntry? entry)
    {
        SelectedEntry = entry;
        _ = _materials.SelectMaterialAsync(entry?.Material);
        if (entry is not null)
        {
            MaterialEntrySelected?.Invoke(this, entry);
        }
    }

    /// <summary>Selects the entry of the material, if the list has it.</summary>
    public void SelectMaterial(ICadMaterial material)
    {
        if (Find(material) is { } entry)
        {
            SelectEntry(entry);
        }
    }

    private async Task LoadAsync()
    {
        foreach (var material in await _materials.GetAllMaterialsAsync(_document))
        {
            Add(material);
        }
    }

    private void Add(ICadMaterial material)
    {
        if (material.Document == _document && Find(material) is null)
        {
            MaterialEntries.Add(new MaterialEntry(material));
        }
    }

    private void Remove(ICadMaterial material)
    {
        if (Find(material) is { } entry)
        {
            MaterialEntries.Remove(entry);
            if (entry == SelectedEntry)
            {
                SelectedEntry = null;
            }
        }
    }

    private MaterialEntry? Find(ICadMaterial material) => MaterialEntries.FirstOrDefault(e => e.Material == material);
}
