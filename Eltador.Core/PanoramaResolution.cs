namespace Eltador.BasicTypes;

/// <summary>The size of exported panoramas.</summary>
public enum PanoramaResolution
{
    Low,
    Normal,
    High,
}
