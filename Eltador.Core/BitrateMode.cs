namespace Eltador.BasicTypes;

/// <summary>The quality a video is encoded with; Png writes an image sequence instead.</summary>
public enum BitrateMode
{
    Email,
    Web,
    BluRay,
    Maximum,
    Lossless,
    Png,
}
