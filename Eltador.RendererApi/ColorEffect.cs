using GlmSharp;

namespace Eltador.RendererApi;

/// <summary>A colour the renderer blends over highlighted scene items (RGB, alpha as strength).</summary>
public partial struct ColorEffect
{
    public vec4 Color { get; set; }
}
