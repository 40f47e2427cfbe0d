namespace Eltador.BasicTypes;

/// <summary>
/// Where the custom overlay sits on the renderer window, row by row from the top left; the corner
/// names are the same points as Left, Right, LeftBottom and RightBottom.
/// </summary>
public enum AnchorPoint
{
    Left,
    Top,
    Right,
    LeftCenter,
    Center,
    RightCenter,
    LeftBottom,
    Bottom,
    RightBottom,
    TopLeft = Left,
    TopRight = Right,
    BottomLeft = LeftBottom,
    BottomRight = RightBottom,
}
