using Eltador.Cad.Assets;

namespace Eltador.ViewModels.Revit;

/// <summary>A family offered for linking, with the name of the asset it is linked to already.</summary>
public class LinkFamilyToAssetItemViewModel(FamilyWithLinkedAsset item)
{
    public Family Family { get; } = item.Family;

    public string Name => Family.Name;

    public string? LinkedAssetName { get; } = item.LinkedAsset?.Name;
}
