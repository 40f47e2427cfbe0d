namespace Eltador.BasicTypes;

/// <summary>How the renderer draws the scene.</summary>
public enum RenderingStyle
{
    Normal,
    Illumination,
    Polystyrol,
    PaperModel,
}
