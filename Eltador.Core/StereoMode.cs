namespace Eltador.BasicTypes;

/// <summary>The stereo 3D-TV output: none, or both eyes side by side at half or full width.</summary>
public enum StereoMode
{
    None,
    HalfWidth,
    FullWidth,
}
