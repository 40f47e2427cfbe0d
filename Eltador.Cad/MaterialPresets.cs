/*
 * Preset values of the material model: fallbacks, the reflection of each keyword family and the
 * water, grass and carpet presets. The numbers are plain physically-based defaults (roughness and
 * metalness 0–1, specular 0.5 for dielectrics, heights in metres).
 */
using Eltador.Cad.Materials;
using GlmSharp;

namespace Eltador.Materials;

public static class MaterialConstants
{
    public static dvec3 AlbedoColorFallback => new(0.8, 0.8, 0.8);

    public static dvec3 TintColorFallback => dvec3.Ones;

    public static WindSettings WindSettingsFallback => new() { Intensity = 0.5, DirectionAngle = 0 };

    /// <summary>The grey material that stands for one that could not be read.</summary>
    public static Material CreateFallbackMaterial(string name) => new DefaultMaterial
    {
        Name = name,
        Albedo = new ColorAlbedoSettings { Color = (ColorSource)AlbedoColorFallback },
        Reflection = new FullReflectionSettings { Roughness = new PlainRoughnessSettings { Roughness = 0.9 }, Specular = 0.5 },
    };
}

public static class MaterialKeywordConstants
{
    public static FullReflectionSettings CeramicReflection => Reflection(0.1);
    public static FullReflectionSettings ClearcoatReflection => Reflection(0.05, metallic: 0.5);
    public static FullReflectionSettings ClothReflection => Reflection(0.9);
    public static FullReflectionSettings FrostedGlassReflection => Reflection(0.3);
    public static FullReflectionSettings GlassReflection => Reflection(0);
    public static FullReflectionSettings GlazingReflection => Reflection(0, specular: 0.8);
    public static FullReflectionSettings MarbleReflection => Reflection(0.15);
    public static FullReflectionSettings MetalReflection => Reflection(0.3, metallic: 1);
    public static FullReflectionSettings MirrorReflection => Reflection(0, metallic: 1);
    public static FullReflectionSettings PlasticReflection => Reflection(0.4);
    public static FullReflectionSettings PolishedReflection => Reflection(0.05);

    /// <summary>A new water material each time, so callers may change it.</summary>
    public static WaterMaterial WaterMaterial => Water(new dvec3(0.05, 0.2, 0.25), waveHeight: 0.02, waveScale: 1);
    public static WaterMaterial OceanMaterial => Water(new dvec3(0.02, 0.1, 0.2), waveHeight: 0.5, waveScale: 10);
    public static WaterMaterial RiverMaterial => Water(new dvec3(0.05, 0.15, 0.1), waveHeight: 0.05, waveScale: 2);

    private static FullReflectionSettings Reflection(double roughness, double metallic = 0, double specular = 0.5) =>
        new() { Roughness = new PlainRoughnessSettings { Roughness = roughness }, Metallic = metallic, Specular = specular };

    private static WaterMaterial Water(dvec3 color, double waveHeight, double waveScale) => new()
    {
        WaterColor = (ColorSource)color,
        WaveHeight = waveHeight,
        WaveScale = waveScale,
        CausticsIntensity = 1,
    };
}
