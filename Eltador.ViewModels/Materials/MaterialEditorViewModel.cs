using Eltador.Cad.Materials;

namespace Eltador.ViewModels.Materials;

/// <summary>Edits one material of the CAD: reads it, and writes it back after each edit.</summary>
public class MaterialEditorViewModel(ICadMaterial material) : MaterialEditorViewModelBase
{
    private bool _isShowing;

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
        LastWrite = WriteAsync(BuildMaterial(Material.Name));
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
