using GlmSharp;

namespace Eltador.SceneModel;

/// <summary>
/// A material as the renderer's scene holds it: its name, its diffuse colour (linear RGB, 0–1) and its
/// texture files. Each instance stands for one state of a material (previews are cached per instance).
/// </summary>
public sealed class Material
{
    public string Name { get; init; } = string.Empty;

    public dvec3 DiffuseColor { get; init; } = new(0.8, 0.8, 0.8);

    public MaterialTextureData TextureData { get; init; } = new();
}

/// <summary>The texture files of a scene material.</summary>
public sealed class MaterialTextureData
{
    public MaterialTexture DiffuseTexture { get; init; } = new();
}

/// <summary>A texture file of a scene material; an empty path when the slot has none.</summary>
public sealed class MaterialTexture
{
    public string File { get; init; } = string.Empty;
}
