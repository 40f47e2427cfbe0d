using GlmSharp;

namespace Eltador.RendererApi.DataModel;

/// <summary>A mesh handed to the renderer: vertices and index lists.</summary>
public class PlaceholderData
{
    public List<vec3> Vertices { get; } = new();

    public List<IndexCollector> IndexCollectors { get; } = new();

    public int NumIndices { get; set; }
}
