using Eltador.Cad.Materials;
using GlmSharp;

namespace Eltador.ViewModels.Materials.Listing;

/// <summary>A material of the document as the material list shows it.</summary>
public class MaterialEntry(ICadMaterial material) : ObservableObject
{
    private bool _recentlyImported;

    public MaterialEntry(MaterialEntryId id) : this(id.Material)
    {
    }

    public MaterialEntryId Id => new(Material);

    public ICadMaterial Material { get; } = material;

    public string Name => Material.Name;

    /// <summary>The material's colour for its swatch.</summary>
    public vec3 Color => (vec3)Material.Preview.Color;

    /// <summary>Marks a material brought in by the last import.</summary>
    public bool RecentlyImported
    {
        get => _recentlyImported;
        set => SetProperty(ref _recentlyImported, value);
    }

    /// <summary>Tells the list the material changed in the CAD.</summary>
    public void Refresh()
    {
        RaisePropertyChanged(nameof(Name));
        RaisePropertyChanged(nameof(Color));
    }
}
