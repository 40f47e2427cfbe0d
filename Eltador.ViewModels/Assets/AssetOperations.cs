namespace Eltador.ViewModels.Assets;

/// <summary>Create the placed asset <see cref="Item"/> in the CAD model.</summary>
public partial record CreateAssetOperation(AssetPlaceholder Placeholder) : IAssetOperation
{
    public InteractiveSceneItem Item => Placeholder;
}

/// <summary>Delete the placed asset <see cref="Item"/> from the CAD model.</summary>
public partial record DeleteAssetOperation(InteractiveSceneItem Item) : IAssetOperation;
