namespace Eltador.BasicTypes;

/// <summary>How strong the outlines of the sketch and watercolour modes are drawn.</summary>
public enum ArtisticOutlines
{
    None,
    Thin,
    Normal,
    Thick,
}
