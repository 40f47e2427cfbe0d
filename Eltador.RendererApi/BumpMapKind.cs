namespace Eltador.RendererApi;

/// <summary>How the renderer reads a material's height texture.</summary>
public enum BumpMapKind
{
    BumpMap,
    NormalMap,
    DisplacementMap,
}
