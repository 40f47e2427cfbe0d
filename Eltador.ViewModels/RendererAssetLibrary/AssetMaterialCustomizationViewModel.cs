using Eltador.SceneModel;
using Eltador.ViewModels.Assets;
using Eltador.ViewModels.Materials;
using GlmSharp;

namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>
/// The diffuse (albedo) colour of one of the asset's materials over the instances of a group: a colour
/// picked here becomes each instance's own, a reset gives them back the material's.
/// </summary>
public class AssetMaterialCustomizationViewModel : ObservableObject, IAssetMaterialCustomizationViewModel
{
    private readonly Material _own;
    private readonly IReadOnlyList<AssetPlaceholder> _instances;

    public AssetMaterialCustomizationViewModel(Material own, IReadOnlyList<AssetPlaceholder> instances)
    {
        _own = own;
        _instances = instances;
        AlbedoColor = new MaterialProperty<vec3>((vec3)ColorOf(instances[0]), (vec3)own.DiffuseColor, OnAlbedoColorChanged);
        Material = WithColor(ColorOf(instances[0]));
    }

    /// <summary>The colour the colour picker shows and sets.</summary>
    public MaterialProperty<vec3> AlbedoColor { get; }

    public bool IsAlbedoColorMixed => IsMultiValue;

    /// <summary>The material as the first instance shows it.</summary>
    public Material Material { get; private set; }

    public string MaterialName => _own.Name;

    public bool IsCustomized => _instances.Any(instance => instance.CustomColors.ContainsKey(_own.Name));

    public bool IsMultiValue => _instances.Select(ColorOf).Distinct().Count() > 1;

    public void ResetData()
    {
        foreach (var instance in _instances)
        {
            instance.CustomColors.Remove(_own.Name);
        }
        AlbedoColor.Load((vec3)_own.DiffuseColor);
        RaiseChanged();
    }

    private void OnAlbedoColorChanged()
    {
        var color = (dvec3)AlbedoColor.ActiveValue;
        foreach (var instance in _instances)
        {
            instance.CustomColors[_own.Name] = color;
        }
        RaiseChanged();
    }

    private void RaiseChanged()
    {
        Material = WithColor(ColorOf(_instances[0]));
        RaisePropertyChanged(nameof(Material));
        RaisePropertyChanged(nameof(IsCustomized));
        RaisePropertyChanged(nameof(IsMultiValue));
        RaisePropertyChanged(nameof(IsAlbedoColorMixed));
    }

    private dvec3 ColorOf(AssetPlaceholder instance) => instance.CustomColors.GetValueOrDefault(_own.Name, _own.DiffuseColor);

    private Material WithColor(dvec3 color) => new() { Name = _own.Name, DiffuseColor = color, TextureData = _own.TextureData };
}
