namespace Eltador.BasicTypes;

/// <summary>The renderer's artistic mode; the work mode shows the scene plainly.</summary>
public enum ArtMode
{
    WorkMode,
    Artistic,
    Sketch,
    Watercolor,
    None = WorkMode,
}
