namespace Eltador.ViewModels.Assets;

/// <summary>Create the placed asset <see cref="Item"/> in the CAD model.</summary>
public partial record CreateAssetOperation(AssetPlaceholder Placeholder) : IAssetOperation
{
    public InteractiveSceneItem Item => Placeholder;
}

/// <summary>Delete the placed asset <see cref="Item"/> from the CAD model.</summary>
public partial record DeleteAssetOperation(InteractiveSceneItem Item) : IAssetOperation;

/// <summary>Give the placed asset <see cref="Item"/> its new transformation in the CAD model; discarding puts back the one it had.</summary>
public partial record ModifyAssetOperation(AssetPlaceholder Placeholder, GlmSharp.dmat4 OriginalTransformation) : IAssetOperation
{
    public InteractiveSceneItem Item => Placeholder;
}
