namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>
/// The asset library's tool in the renderer. The views name some tools in more ways (selection,
/// translation, rotation, scaling, scatter placement): each such name is one value.
/// </summary>
public enum AssetInteractionTool
{
    Pointer,
    ModelSelection = Pointer,
    SelectTarget = Pointer,
    Transform,
    Translation = Transform,
    Rotate,
    Rotating = Rotate,
    Rotation = Rotate,
    Scale,
    Scaling = Scale,
    Placement,
    Move,
    MultiObjectPlacement = Move,
}
