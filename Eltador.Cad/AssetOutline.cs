using GlmSharp;

namespace Eltador.Cad.Assets;

/// <summary>The proxy mesh (metres, Y up) that stands for an asset while it is placed in the model.</summary>
public partial record AssetOutline
{
    public vec3[] Points { get; init; } = [];
    public int[] TriangleIndices { get; init; } = [];
}
