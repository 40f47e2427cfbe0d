using Eltador.Cad.Materials;

namespace Eltador.ViewModels.Materials;

/// <summary>
/// Edits one material of the CAD: reads it, and writes it back after each edit, or, with deferred
/// writes, keeps the edits until <see cref="SaveAsync"/>.
/// </summary>
public class MaterialEditorViewModel(ICadMaterial material, bool deferWrites = false) : MaterialEditorViewModelBase
{
    private bool _isShowing;
    private bool _hasUnsavedChanges;

    /// <summary>Edits not written to the CAD yet (deferred writes only).</summary>
    public bool HasUnsavedChanges
    {
        get => _hasUnsavedChanges;
        private set => SetProperty(ref _hasUnsavedChanges, value);
    }

    public ICadMaterial Material { get; } = material;

    /// <summary>The last write to the CAD's material, for callers that wait for it.</summary>
    public Task LastWrite { get; private set; } = Task.CompletedTask;

    public async Task LoadAsync()
    {
        var data = await Material.ReadAsync(TextureSourceOption.Original);
        _isShowing = true;
        try
        {
            Show(data);
        }
        finally
        {
            _isShowing = false;
        }
    }

    protected override void OnMaterialEdited()
    {
        if (_isShowing || !DataIsLoaded)
        {
            return;
        }
        if (deferWrites)
        {
            HasUnsavedChanges = true;
            return;
        }
        LastWrite = WriteAsync(BuildMaterial(Material.Name));
    }

    /// <summary>Writes the kept edits to the CAD.</summary>
    public Task SaveAsync()
    {
        if (HasUnsavedChanges)
        {
            HasUnsavedChanges = false;
            LastWrite = WriteAsync(BuildMaterial(Material.Name));
        }
        return LastWrite;
    }

    private async Task WriteAsync(Material data)
    {
        UpdatingMaterial = true;
        try
        {
            await Material.WriteAsync(data);
        }
        finally
        {
            UpdatingMaterial = false;
        }
    }
}
