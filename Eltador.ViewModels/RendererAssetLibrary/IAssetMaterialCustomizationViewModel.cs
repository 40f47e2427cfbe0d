using Eltador.SceneModel;

namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>A material of a group of placed assets whose data the user can change, over one or several instances.</summary>
public interface IAssetMaterialCustomizationViewModel
{
    Material Material { get; }

    string MaterialName { get; }

    /// <summary>Whether any instance's material differs from the asset's own.</summary>
    bool IsCustomized { get; }

    /// <summary>Whether the instances of the group hold different values.</summary>
    bool IsMultiValue { get; }

    /// <summary>Puts the asset's own material back on every instance.</summary>
    void ResetData();
}
