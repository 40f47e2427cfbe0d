/*
 * Immutable snapshot of a material's own properties: base color with its texture source and size,
 * opacity, and the metalness, normal and roughness channels, each with an enabled flag and a
 * factor or scale. Every property is required, so an object initializer must set all of them, and
 * none can change afterwards.
 */
using GlmSharp;
using Eltador.Cad.Materials;
using Eltador.Sketchup.Plugin.Materials.Colors;

namespace Eltador.Sketchup.Plugin.Materials;

public class NativeMaterialData
{
    public required string Name { get; init; }
    public required string[] PersistentId { get; init; }

    // Color
    public required SerializedColor Color { get; init; }
    public required TextureSource TextureSource { get; init; }
    public required dvec2 TextureSize { get; init; }

    // Opacity
    public required double Opacity { get; init; }

    public required bool MetalnessEnabled { get; init; }
    public required double MetallicFactor { get; init; }

    // Normal
    public required bool NormalEnabled { get; init; }
    public required double NormalScale { get; init; }
    public required TextureSource NormalTextureSource { get; init; }
    public required dvec2 NormalTextureSize { get; init; }

    // Roughness
    public required bool RoughnessEnabled { get; init; }
    public required double RoughnessFactor { get; init; }
    public required TextureSource RoughnessTextureSource { get; init; }
    public required dvec2 RoughnessTextureSize { get; init; }
}
