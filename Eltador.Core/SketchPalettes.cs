namespace Eltador.BasicTypes;

/// <summary>The colours of the sketch mode.</summary>
public enum SketchPalettes
{
    BlackAndWhite,
    Grayscale,
    Color,
}
