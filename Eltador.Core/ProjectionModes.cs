namespace Eltador.BasicTypes;

/// <summary>How the renderer projects the camera: as the view says, or forced perspective, two-point or orthographic.</summary>
public enum ProjectionModes
{
    Default,
    Perspective,
    TwoPoint,
    Orthographic,
}
