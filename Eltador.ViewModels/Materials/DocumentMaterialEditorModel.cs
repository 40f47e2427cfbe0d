using Eltador.Cad.Materials;
using Eltador.ViewModels.Materials.ExchangeableImport;
using Eltador.ViewModels.Materials.Listing;

namespace Eltador.ViewModels.Materials;

/// <summary>
/// The editor of the material list's selection in the editor window: it follows the selection
/// (writing the kept edits of the material left first), keeps edits until saved, and shows the
/// material anew when the CAD's material changes (an import over it) while no edits wait.
/// </summary>
public class DocumentMaterialEditorModel : ObservableObject
{
    private readonly IMaterialImporter _importer;
    private readonly MaterialListViewModel _list;
    private MaterialEditorViewModel? _editor;

    public DocumentMaterialEditorModel(MaterialListViewModel list, IMaterialImporter importer, ICadMaterials materials)
    {
        _list = list;
        _importer = importer;
        list.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(MaterialListViewModel.SelectedEntry))
            {
                SwitchTask = SwitchAsync(list.SelectedEntry);
            }
        };
        materials.MaterialChanged += (_, e) =>
        {
            if (Editor is { HasUnsavedChanges: false } editor && editor.Material == e.Material)
            {
                SwitchTask = editor.LoadAsync();
            }
        };
    }

    /// <summary>The selected material's editor; null while none is selected.</summary>
    public MaterialEditorViewModel? Editor
    {
        get => _editor;
        private set
        {
            if (SetProperty(ref _editor, value))
            {
                RaisePropertyChanged(nameof(MaterialEditingEnabled));
            }
        }
    }

    /// <summary>Raised when the kept edits of the material left could not be written.</summary>
    public event EventHandler<Exception>? SaveFailed;

    /// <summary>The last change of the edited material, for callers that wait for it.</summary>
    public Task SwitchTask { get; private set; } = Task.CompletedTask;

    public bool MaterialEditingEnabled => Editor is { DataIsLoaded: true };

    public bool HasUnsavedChanges => Editor?.HasUnsavedChanges == true;

    public Task SaveAsync() => Editor?.SaveAsync() ?? Task.CompletedTask;

    /// <summary>Imports the material into the document under the name and selects it.</summary>
    public async Task ImportMaterialAsync(Material material, string materialName)
    {
        var imported = await _importer.ImportMaterialAsync(material, materialName);
        _list.SelectMaterial(imported);
    }

    private async Task SwitchAsync(MaterialEntry? entry)
    {
        if (Editor is { } previous)
        {
            try
            {
                await previous.SaveAsync();
            }
            catch (Exception ex)
            {
                // The picked entry is shown all the same; the window tells the failure.
                SaveFailed?.Invoke(this, ex);
            }
        }
        if (entry is null)
        {
            Editor = null;
            return;
        }
        var editor = new MaterialEditorViewModel(entry.Material, deferWrites: true);
        await editor.LoadAsync();
        if (_list.SelectedEntry == entry)
        {
            Editor = editor;
        }
    }
}
