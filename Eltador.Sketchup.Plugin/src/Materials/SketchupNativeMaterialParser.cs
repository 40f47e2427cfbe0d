/*
 * Converts a host material record into one of several renderer material types. Keyword matching on
 * the material name picks a family, and the family decides the output type and which keyword
 * constants override roughness, metalness and specular. Shared helpers then build albedo, normal
 * height, reflection and transparency from the native record, with keyword values always taking
 * precedence over native ones. Only the transparency step needs instance state: the alpha-mask
 * detector decides whether the albedo image also serves as an opacity mask. Water families skip
 * the helpers and return preset materials with just the name and id copied in.
 */
using Eltador.Cad.Materials;
using Eltador.Cad.Read;
using Eltador.Core;
using Eltador.Materials;
using Eltador.Materials.Keywords;
using Eltador.Materials.Textures;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Materials;

/// <summary>
/// Apart from the injected detector this parser holds no state, so one instance can convert any
/// number of materials one after another.
/// </summary>
public class SketchupNativeMaterialParser : ISketchupNativeMaterialParser
{
    /// <summary>
    /// Queried only by ParseTransparencySettings, to test whether the albedo image carries alpha
    /// that should become an opacity mask.
    /// </summary>
    private readonly IAlphaMaskDetector _alphaMaskDetector;

    public SketchupNativeMaterialParser(IAlphaMaskDetector alphaMaskDetector)
    {
        _alphaMaskDetector = alphaMaskDetector;
    }

    /// <summary>
    /// Dispatches on the keyword family of the name, and every branch copies Name and PersistentId
    /// from the native record. Most branches pass the family's constant roughness (and sometimes
    /// metallic or specular) into the shared helpers, so those constants replace whatever the
    /// native record holds. Each cast to PlainRoughnessSettings assumes the family's constant
    /// roughness is a plain value; any other roughness type there throws InvalidCastException.
    /// Families with no case fall through to the default branch, which uses only native data.
    /// </summary>
    public Material ParseNativeMaterial(NativeMaterialData nativeMaterial)
    {
        var materialFamily = MaterialKeywords.GetMaterialFamily(nativeMaterial.Name);
        switch (materialFamily)
        {
            case MaterialKeywordFamily.Carpet:
                // A name that also matches the Long keyword gets the long-pile preset; every other
                // carpet gets the default preset.
                var carpetSettings = MaterialKeywords.Matches(nativeMaterial.Name, MaterialKeyword.Long) ? CarpetSettingsKeywordsDefaults.LongCarpetSettings : CarpetSettingsKeywordsDefaults.DefaultCarpetSettings;
                var carpet = new CarpetMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = ParseHeightSettings(nativeMaterial),
                    Reflection = ParseBasicReflectionSettings(nativeMaterial),
                    CarpetSettings = carpetSettings,
                };
                return carpet;
            case MaterialKeywordFamily.Ceramic:
                // Ceramic roughness is fed both to reflection and to transparency, so a
                // transparent ceramic with a constant roughness above zero comes out frosted
                // rather than plain alpha.
                var ceramicRoughness = ((PlainRoughnessSettings)MaterialKeywordConstants.CeramicReflection.Roughness).Roughness;
                var ceramic = new DefaultMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = ParseHeightSettings(nativeMaterial),
                    Reflection = ParseFullReflectionSettings(nativeMaterial, keywordRoughness: ceramicRoughness),
                    Transparency = ParseTransparencySettings(nativeMaterial, keywordRoughness: ceramicRoughness),
                };
                return ceramic;
            case MaterialKeywordFamily.Clearcoat:
                // Clearcoat takes both roughness and metallic from the constants, so the native
                // metalness toggle and factor are ignored for this family.
                var clearcoatRoughness = ((PlainRoughnessSettings)MaterialKeywordConstants.ClearcoatReflection.Roughness).Roughness;
                var clearcoatMetallic = MaterialKeywordConstants.ClearcoatReflection.Metallic;
                // Height is always null and Transparency is never set here, so the native normal
                // map and opacity have no effect on clearcoat output.
                var clearcoat = new ClearcoatMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = null,
                    Reflection = ParseFullReflectionSettings(nativeMaterial, keywordRoughness: clearcoatRoughness, keywordMetallic: clearcoatMetallic),
                };
                return clearcoat;
            case MaterialKeywordFamily.Cloth:
                // Cloth uses the same DefaultMaterial shape as ceramic, differing only in the
                // keyword roughness it passes.
                var clothRoughness = ((PlainRoughnessSettings)MaterialKeywordConstants.ClothReflection.Roughness).Roughness;
                var cloth = new DefaultMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = ParseHeightSettings(nativeMaterial),
                    Reflection = ParseFullReflectionSettings(nativeMaterial, keywordRoughness: clothRoughness),
                    Transparency = ParseTransparencySettings(nativeMaterial, keywordRoughness: clothRoughness),
                };
                return cloth;
            case MaterialKeywordFamily.Emission:
                // Transparency passes isSolidGlass false, which turns off frosting, and the "as"
                // cast keeps only a mask result. Alpha or transparency-texture settings become
                // null, so only a cutout from the albedo alpha survives. Illumination uses a fixed
                // strength of 5000 and the native base color, even when an albedo texture replaces
                // that color for the surface.
                var emission = new SelfIlluminatedMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = ParseHeightSettings(nativeMaterial),
                    Reflection = ParseBasicReflectionSettings(nativeMaterial),
                    Transparency = ParseTransparencySettings(nativeMaterial, isSolidGlass: false) as MaskTextureTransparencySettings,
                    Illumination = new IlluminationSettings
                    {
                        Strength = 5000,
                        Color = (ExplicitColor)nativeMaterial.Color.ToDvec3()
                    }
                };
                return emission;
            case MaterialKeywordFamily.Foliage:
                // Transparency follows the same rule as emission: only an alpha mask from the
                // albedo image is kept; partial opacity without such a mask yields null
                // transparency.
                var foliage = new FoliageMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = ParseHeightSettings(nativeMaterial),
                    Reflection = ParseBasicReflectionSettings(nativeMaterial),
                    Transparency = ParseTransparencySettings(nativeMaterial, isSolidGlass: false) as MaskTextureTransparencySettings
                };
                return foliage;
            case MaterialKeywordFamily.FrostedGlass:
                // isSolidGlass true forces FrostedGlassTransparencySettings whenever opacity is
                // below 1 and the albedo has no alpha channel, regardless of roughness.
                var frostedGlassRoughness = ((PlainRoughnessSettings)MaterialKeywordConstants.FrostedGlassReflection.Roughness).Roughness;
                var frostedGlass = new DefaultMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = ParseHeightSettings(nativeMaterial),
                    Reflection = ParseFullReflectionSettings(nativeMaterial, keywordRoughness: frostedGlassRoughness),
                    Transparency = ParseTransparencySettings(nativeMaterial, isSolidGlass: true, keywordRoughness: frostedGlassRoughness),
                };
                return frostedGlass;
            case MaterialKeywordFamily.Glass:
                // isSolidGlass is left null, so whether glass becomes frosted depends on the
                // constant roughness: any value above zero makes a transparent glass frosted.
                var glassRoughness = ((PlainRoughnessSettings)MaterialKeywordConstants.GlassReflection.Roughness).Roughness;
                var glass = new DefaultMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = ParseHeightSettings(nativeMaterial),
                    Reflection = ParseFullReflectionSettings(nativeMaterial, keywordRoughness: glassRoughness),
                    Transparency = ParseTransparencySettings(nativeMaterial, keywordRoughness: glassRoughness),
                };
                return glass;
            case MaterialKeywordFamily.Glazing:
                var glazingRoughness = ((PlainRoughnessSettings)MaterialKeywordConstants.GlazingReflection.Roughness).Roughness;
                // Glazing is the only family that overrides specular; every other path uses 0.5.
                var glazingSpecular = MaterialKeywordConstants.GlazingReflection.Specular;
                var glazing = new DefaultMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = ParseHeightSettings(nativeMaterial),
                    Reflection = ParseFullReflectionSettings(nativeMaterial, keywordRoughness: glazingRoughness, keywordSpecular: glazingSpecular),
                    Transparency = ParseTransparencySettings(nativeMaterial, keywordRoughness: glazingRoughness),
                };
                return glazing;
            case MaterialKeywordFamily.Grass:
                GrassSettings grassSettings;
                // Keywords are tested in the order Short, Tall, Wild and the first match wins, so
                // a name containing both "tall" and "wild" gets the tall preset.
                if (MaterialKeywords.Matches(nativeMaterial.Name, MaterialKeyword.Short))
                    grassSettings = GrassSettingsKeywordsDefaults.ShortGrassSettings;
                else if (MaterialKeywords.Matches(nativeMaterial.Name, MaterialKeyword.Tall))
                    grassSettings = GrassSettingsKeywordsDefaults.TallGrassSettings;
                else if (MaterialKeywords.Matches(nativeMaterial.Name, MaterialKeyword.Wild))
                    grassSettings = GrassSettingsKeywordsDefaults.WildGrassSettings;
                else
                    grassSettings = GrassSettingsKeywordsDefaults.DefaultSettings;
                var grass = new GrassMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = ParseHeightSettings(nativeMaterial),
                    Reflection = ParseBasicReflectionSettings(nativeMaterial),
                    GrassSettings = grassSettings
                };
                return grass;
            case MaterialKeywordFamily.Marble:
                var marbleRoughness = ((PlainRoughnessSettings)MaterialKeywordConstants.MarbleReflection.Roughness).Roughness;
                var marble = new DefaultMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = ParseHeightSettings(nativeMaterial),
                    Reflection = ParseFullReflectionSettings(nativeMaterial, keywordRoughness: marbleRoughness),
                    Transparency = ParseTransparencySettings(nativeMaterial, keywordRoughness: marbleRoughness),
                };
                return marble;
            case MaterialKeywordFamily.Metal:
                var metalRoughness = ((PlainRoughnessSettings)MaterialKeywordConstants.MetalReflection.Roughness).Roughness;
                // Metal, like mirror and clearcoat, takes metallic from the constants instead of
                // the native metalness settings.
                var metalMetallic = MaterialKeywordConstants.MetalReflection.Metallic;
                var metal = new DefaultMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = ParseHeightSettings(nativeMaterial),
                    Reflection = ParseFullReflectionSettings(nativeMaterial, keywordRoughness: metalRoughness, keywordMetallic: metalMetallic),
                    Transparency = ParseTransparencySettings(nativeMaterial, keywordRoughness: metalRoughness),
                };
                return metal;
            case MaterialKeywordFamily.Mirror:
                var mirrorRoughness = ((PlainRoughnessSettings)MaterialKeywordConstants.MirrorReflection.Roughness).Roughness;
                var mirrorMetallic = MaterialKeywordConstants.MirrorReflection.Metallic;
                var mirror = new DefaultMaterial()
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = ParseHeightSettings(nativeMaterial),
                    Reflection = ParseFullReflectionSettings(nativeMaterial, keywordRoughness: mirrorRoughness, keywordMetallic: mirrorMetallic),
                    Transparency = ParseTransparencySettings(nativeMaterial, keywordRoughness: mirrorRoughness),
                };
                return mirror;
            // Plastic and polished differ from the default branch only in carrying a keyword
            // roughness into reflection and transparency.
            case MaterialKeywordFamily.Plastic:
                var plasticRoughness = ((PlainRoughnessSettings)MaterialKeywordConstants.PlasticReflection.Roughness).Roughness;
                var plastic = new DefaultMaterial()
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = ParseHeightSettings(nativeMaterial),
                    Reflection = ParseFullReflectionSettings(nativeMaterial, keywordRoughness: plasticRoughness),
                    Transparency = ParseTransparencySettings(nativeMaterial, keywordRoughness: plasticRoughness),
                };
                return plastic;
            case MaterialKeywordFamily.Polished:
                var polishedRoughness = ((PlainRoughnessSettings)MaterialKeywordConstants.PolishedReflection.Roughness).Roughness;
                var polished = new DefaultMaterial()
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = ParseHeightSettings(nativeMaterial),
                    Reflection = ParseFullReflectionSettings(nativeMaterial, keywordRoughness: polishedRoughness),
                    Transparency = ParseTransparencySettings(nativeMaterial, keywordRoughness: polishedRoughness),
                };
                return polished;
            case MaterialKeywordFamily.Water:
                // Ocean is tested before River, so a name matching both yields the ocean preset; a
                // water name matching neither gets the generic water preset.
                if (MaterialKeywords.Matches(nativeMaterial.Name, MaterialKeyword.Ocean))
                {
                    // The preset from the constants is modified in place with this record's name
                    // and id, and the whole preset is returned. None of the native color, texture
                    // or opacity data is used.
                    var ocean = MaterialKeywordConstants.OceanMaterial;
                    ocean.Name = nativeMaterial.Name;
                    ocean.PersistentId = nativeMaterial.PersistentId;
                    return ocean;
                }

                if (MaterialKeywords.Matches(nativeMaterial.Name, MaterialKeyword.River))
                {
                    var river = MaterialKeywordConstants.RiverMaterial;
                    river.Name = nativeMaterial.Name;
                    river.PersistentId = nativeMaterial.PersistentId;
                    return river;
                }
                
                var water = MaterialKeywordConstants.WaterMaterial;
                water.Name = nativeMaterial.Name;
                water.PersistentId = nativeMaterial.PersistentId;
                return water;
            default:
                // No keyword overrides are passed, so roughness, metallic and transparency all
                // come from the native settings.
                var defaultMaterial = new DefaultMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoTexture(nativeMaterial),
                    Height = ParseHeightSettings(nativeMaterial),
                    Reflection = ParseFullReflectionSettings(nativeMaterial),
                    Transparency = ParseTransparencySettings(nativeMaterial),
                };
                return defaultMaterial;
        }
    }
    
    /// <summary>
    /// The native color is used only when there is no texture. With a texture, the color is dropped
    /// and the tint is set to all ones. The texture is placed in the albedo slot and scaled by the
    /// native texture size.
    /// </summary>
    private static AlbedoSettings ParseAlbedoTexture(NativeMaterialData nativeMaterial)
    {
        AlbedoSettings albedoSettings = new ColorAlbedoSettings()
        {
            Color = (ColorSource)nativeMaterial.Color.ToDvec3()
        };

        if (nativeMaterial.TextureSource is null)
        {
            return albedoSettings;
        }

        albedoSettings = new TextureAlbedoSettings
        {
            Texture = (Texture)GetTexture(nativeMaterial.TextureSource, nativeMaterial.TextureSize, SlotSource.AlbedoTexture),
            TintColor = (ColorSource)dvec3.Ones
        };

        return albedoSettings;
    }

    /// <summary>
    /// Normal mapping is produced only when the toggle is on and a normal image exists; either
    /// missing gives null height. GetTexture is called without a slot, so the normal texture gets
    /// the default SlotSource value.
    /// </summary>
    private static NormalHeightSettings ParseHeightSettings(NativeMaterialData nativeMaterial)
    {
        if (!nativeMaterial.NormalEnabled)
        {
            return null;
        }

        if (nativeMaterial.NormalTextureSource is null)
        {
            return null;
        }
        
        // The native normal scale goes through SketchupMaterialConversions rather than being
        // copied, because the two programs use different intensity scales.
        return new NormalHeightSettings()
        {
            NormalTexture = GetTexture(nativeMaterial.NormalTextureSource, nativeMaterial.NormalTextureSize),
            Intensity = SketchupMaterialConversions.SketchupNormalIntensityToEltador(nativeMaterial.NormalScale)
        };
    }

    /// <summary>
    /// Uses native roughness with no keyword override, and no caller here passes keywordSpecular,
    /// so specular is always 0.5. It is used by families that keep their own settings objects
    /// (carpet, emission, foliage, grass).
    /// </summary>
    private static BasicReflectionSettings ParseBasicReflectionSettings(NativeMaterialData nativeMaterial, double? keywordSpecular = null)
    {
        return new BasicReflectionSettings
        {
            Roughness = ParseRoughnessSettings(nativeMaterial),
            Specular = keywordSpecular ?? 0.5
        };
    }

    /// <summary>
    /// Each keyword argument, when given, replaces the native value. For example, a metal keyword
    /// constant is used even if the native metalness toggle is off.
    /// </summary>
    private static FullReflectionSettings ParseFullReflectionSettings(NativeMaterialData nativeMaterial, 
        double? keywordRoughness = null, double? keywordMetallic = null, double? keywordSpecular = null)
    {
        return new FullReflectionSettings
        {
            Roughness = ParseRoughnessSettings(nativeMaterial, keywordRoughness),
            Metallic = keywordMetallic ?? ParseMetallicSettings(nativeMaterial),
            Specular = keywordSpecular ?? 0.5
        };
    }

    /// <summary>
    /// Picks a roughness in three tiers. If native roughness is enabled, the factor is used (as a
    /// fallback when a roughness texture exists). Otherwise transparent materials default to 0 and
    /// opaque ones to 0.9. A keyword roughness replaces the number in every tier but never removes
    /// a roughness texture. For example, roughness disabled with opacity 0.4 and no keyword gives
    /// 0; the same material with a glass keyword gets the glass constant instead.
    /// </summary>
    private static RoughnessSettings ParseRoughnessSettings(NativeMaterialData nativeMaterial, double? keywordRoughness =default)
    {
        if (nativeMaterial.RoughnessEnabled)
        {
            // The keyword value wins even over a roughness the user entered, because
            // ParseRoughnessValue prefers the keyword whenever it is set.
            var roughness = ParseRoughnessValue(nativeMaterial.RoughnessFactor, keywordRoughness);
            if (nativeMaterial.RoughnessTextureSource is null)
            {
                return new PlainRoughnessSettings
                {
                    Roughness = roughness,
                };
            }

            // The roughness texture keeps its fallback number, so the renderer has a value if the
            // image cannot be used.
            return new TextureRoughnessSettings
            {
                RoughnessTexture = GetTexture(nativeMaterial.RoughnessTextureSource, nativeMaterial.RoughnessTextureSize),
                RoughnessFallback = roughness
            };
        }

        // With roughness disabled, a see-through material defaults to perfectly smooth so it reads
        // as clear glass.
        if (nativeMaterial.Opacity < 1)
        {
            return new PlainRoughnessSettings
            {
                Roughness = ParseRoughnessValue(0f, keywordRoughness),
            };
        }

        // Opaque materials without roughness settings default to a mostly rough 0.9.
        return new PlainRoughnessSettings
        {
            Roughness = ParseRoughnessValue(0.9, keywordRoughness),
        };
    }

    /// <summary>
    /// A null keyword means "use the native or default number"; any non-null keyword, including 0,
    /// overrides it.
    /// </summary>
    private static double ParseRoughnessValue(double roughnessValue, double? keywordRoughness)
    {
        return keywordRoughness ?? roughnessValue;
    }

    /// <summary>
    /// Returns 0 when metalness is disabled, even if the record carries a nonzero factor.
    /// </summary>
    private static double ParseMetallicSettings(NativeMaterialData nativeMaterial)
    {
        if (!nativeMaterial.MetalnessEnabled)
        {
            return 0;
        }

        return nativeMaterial.MetallicFactor;
    }

    /// <summary>
    /// Returns null for fully opaque materials without albedo alpha. This is an instance method
    /// only because it uses the alpha-mask detector. The isSolidGlass argument has three states:
    /// true forces frosted, false forbids it, and null lets roughness decide.
    /// </summary>
    private TransparencySettings ParseTransparencySettings(NativeMaterialData nativeMaterial, bool? isSolidGlass = null, double? keywordRoughness = null)
    {
        // The detector is consulted only when an albedo image exists, and a detected alpha channel
        // takes priority over all opacity-based choices below.
        if (nativeMaterial.TextureSource is not null && _alphaMaskDetector.HasAlphaChannel(nativeMaterial.TextureSource))
        {
            // The mask reuses the albedo image source in the opacity slot with an implicit
            // transformation, not the size-based one that GetTexture builds.
            var maskTexture = new ImageTexture
            {
                Transformation = new ImplicitTransformation(),
                ImageSource = nativeMaterial.TextureSource,
                Slot = SlotSource.OpacityTexture
            };

            // Alpha in the image combined with overall opacity below 1 needs both the texture and
            // the scalar opacity. The refractive index is fixed at 1.5, as in every transparent
            // result here.
            if (nativeMaterial.Opacity < 1)
            {
                return new TransparencyTextureTransparencySettings
                {
                    Opacity = nativeMaterial.Opacity,
                    TintColor = (ColorSource)MaterialConstants.TintColorFallback,
                    RefractiveIndex = 1.5,
                    TransparencyTexture = maskTexture,
                };
            }

            // With full opacity, the image alpha acts purely as a cutout mask.
            return new MaskTextureTransparencySettings
            {
                MaskTexture = maskTexture
            };
        }

        // Opacity of 1 or more with no image alpha means the material is opaque, so callers store
        // null transparency.
        if (nativeMaterial.Opacity >= 1)
        {
            return null;
        }
        
        // An explicit isSolidGlass decides immediately; only a null value goes on to the roughness
        // checks below.
        var frosted = isSolidGlass ?? false;

        // Check keywords for roughness
        if (!isSolidGlass.HasValue)
        {
            // A keyword roughness above zero makes the material frosted. A keyword roughness of
            // exactly 0 falls through to the native check, so an enabled untextured native factor
            // above 0 can still make it frosted.
            if (keywordRoughness.HasValue && keywordRoughness.Value > 0)
            {
                frosted = true;
            }
            else if (nativeMaterial.RoughnessEnabled && nativeMaterial.RoughnessTextureSource is null && nativeMaterial.RoughnessFactor > 0)
            {
                // A roughness texture blocks frosting here, since only a single untextured factor
                // is compared against zero. For example, enabled roughness 0.3 with no texture and
                // opacity 0.5 gives frosted glass.
                frosted = true;
            }
        }

        // Frosted and plain alpha results carry the same opacity, tint fallback and index; only
        // the settings type differs.
        if (frosted)
        {
            return new FrostedGlassTransparencySettings
            {
                Opacity = nativeMaterial.Opacity,
                TintColor = (ColorSource)MaterialConstants.TintColorFallback,
                RefractiveIndex = 1.5,
            };
        }
        
        // This is the fallback for partial opacity without image alpha and without any roughness
        // that triggers frosting.
        return new AlphaTransparencySettings
        {
            Opacity = nativeMaterial.Opacity,
            TintColor = (ColorSource)MaterialConstants.TintColorFallback,
            RefractiveIndex = 1.5,
        };
    }
    
    /// <summary>
    /// Wraps an image source with fixed brightness 1 and no inversion. Slot defaults to the enum's
    /// default value when callers omit it, as the normal and roughness paths do.
    /// </summary>
    private static ImageTexture GetTexture(TextureSource texture, dvec2? textureSize = null, SlotSource slot = default)
    {
        Transformation transformation = new ImplicitTransformation();
        // Without a size the texture keeps an implicit transformation. With one, the width and
        // height become the texture transformation, so a record whose size is missing gets
        // unscaled mapping.
        if (textureSize is dvec2 size)
        {
            transformation = TextureTransformationHelper.GetTransformationDouble(size.x, size.y, 0.0);
        }
        
        return new ImageTexture
        {
            Transformation = transformation,
            Brightness = 1.0,
            IsInverted = false,
            Slot = slot,
            ImageSource = texture
        };
    }
}
