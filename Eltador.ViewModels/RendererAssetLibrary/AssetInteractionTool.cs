namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>
/// The asset library's tool in the renderer. The views name some tools in more ways (selection,
/// translation, rotation, scaling, scatter placement): each such name is one value. Scatter placement
/// is the tool in which the library's tiles are picked (model selection).
/// </summary>
public enum AssetInteractionTool
{
    Pointer,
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
    ModelSelection = Move,
}
