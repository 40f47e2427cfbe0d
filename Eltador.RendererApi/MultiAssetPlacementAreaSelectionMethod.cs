namespace Eltador.RendererApi;

/// <summary>How the renderer's scatter placement picks its area.</summary>
public enum MultiAssetPlacementAreaSelectionMethod
{
    Brush,
    EraseStroke,
    FloodFill,
    Path,
    Rectangle,
    Radial,
    All,
}
