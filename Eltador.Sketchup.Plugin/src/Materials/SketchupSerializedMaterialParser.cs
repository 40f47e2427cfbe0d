/*
 * Builds one renderer material from a native material and its stored custom settings.
 * ParseNativeAndCustomMaterial switches on the stored type and fills each slot through shared
 * helpers for albedo, height, transparency and reflection. Each helper decides which source wins
 * for its slot. An enabled native map or factor normally beats the stored value. Stored values
 * serve as the fallback for materials whose SketchupMaterialVersion is below 1, while newer
 * materials get fixed defaults. ParseNonAlbedoTexture and CreateImageTexture turn stored or native
 * texture references into ImageTexture objects, and the preferences reader and alpha mask detector
 * are only queried, never changed.
 */
using Eltador.Cad.Materials;

using Eltador.Materials;
using Eltador.Materials.Keywords;
using Eltador.Materials.Textures;
using Eltador.Sketchup.Plugin.Materials.Textures;

using GlmSharp;

namespace Eltador.Sketchup.Plugin.Materials;

public class SketchupSerializedMaterialParser : ISketchupSerializedMaterialParser
{
    /// <summary>
    /// Tolerance for comparing a native metallic or roughness factor with the auto-enhance
    /// preference value; for example 0.5 and 0.50000005 count as equal.
    /// </summary>
    private const double Epsilon = 1e-07;

    public SketchupSerializedMaterialParser(
        IAlphaMaskDetector alphaMaskDetector,
        ISketchupPreferencesReader sketchupPreferencesReader,
        ISketchupFileSystemProvider fileSystemProvider)
    {
        _fileSystemProvider = fileSystemProvider;
        _alphaMaskDetector = alphaMaskDetector;
        _sketchupPreferencesReader = sketchupPreferencesReader;
    }

    private readonly ISketchupPreferencesReader _sketchupPreferencesReader;
    private readonly ISketchupFileSystemProvider _fileSystemProvider;
    private readonly IAlphaMaskDetector _alphaMaskDetector;

    /// <summary>
    /// Name and PersistentId always come from the native material; every other slot depends on
    /// custom.Type. The helpers share no mutable state, so the order of the initialisers does not
    /// matter. An unknown type throws ArgumentOutOfRangeException.
    /// </summary>
    public Material ParseNativeAndCustomMaterial(
        NativeMaterialData nativeMaterial,
        SerializedMaterial custom)
    {
        switch (custom.Type)
        {
            case SerializedMaterialType.GENERIC:
                DefaultMaterial defaultMaterial = new()
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoSettings(nativeMaterial, custom),
                    Height = ParseHeightSettings(nativeMaterial, custom),
                    Transparency = ParseTransparencySettings(nativeMaterial, custom),
                    Reflection = ParseFullReflectionSettings(nativeMaterial, custom)
                };
                return defaultMaterial;
            case SerializedMaterialType.WATER:
                // Water ignores the native colour, textures and factors entirely; missing
                // WaterParameters fall back to the serialized defaults.
                SerializedWaterMaterial waterMaterial = custom.WaterParameters ?? SerializedWaterMaterial.GetDefault();
                WaterMaterial result = new()
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    CausticsIntensity = waterMaterial.CausticsIntensity,
                    WaterColor = waterMaterial.WaterColor.ToDvec3(),
                    WaveHeight = waterMaterial.WaveHeight,
                    WaveScale = waterMaterial.WaveScale,
                    WindSettingsOverrides = waterMaterial.OverrideWindSettings
                        ? new WindSettings()
                        {
                            DirectionAngle = waterMaterial.WindDirectionAngle,
                            Intensity = waterMaterial.WindIntensity
                        }
                        : null
                };

                return result;
            case SerializedMaterialType.FOLIAGE:
                // Foliage takes transparency only from a mask (never alpha or glass) and uses
                // basic reflection, so no metallic value is read.
                FoliageMaterial foliageMaterial = new FoliageMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoSettings(nativeMaterial, custom),
                    Height = ParseHeightSettings(nativeMaterial, custom),
                    Transparency = ParseMaskTransparencySettings(nativeMaterial, custom),
                    Reflection = ParseBasicReflectionSettings(nativeMaterial, custom)
                };
                return foliageMaterial;
            case SerializedMaterialType.CLEARCOAT:
                // Clearcoat sets no transparency at all, but it does get the full reflection with
                // metallic.
                ClearcoatMaterial clearcoatMaterial = new ClearcoatMaterial()
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoSettings(nativeMaterial, custom),
                    Height = ParseHeightSettings(nativeMaterial, custom),
                    Reflection = ParseFullReflectionSettings(nativeMaterial, custom)
                };
                return clearcoatMaterial;
            case SerializedMaterialType.GRASS:
                GrassMaterial grassMaterial = new GrassMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoSettings(nativeMaterial, custom),
                    Height = ParseHeightSettings(nativeMaterial, custom),
                    Reflection = ParseBasicReflectionSettings(nativeMaterial, custom),
                    GrassSettings = ParseGrassSettings(custom.GrassParameters)
                };
                return grassMaterial;
            case SerializedMaterialType.CARPET:
                // Carpet reads the same GrassParameters object as grass, but maps it into
                // CarpetSettings with its own defaults.
                CarpetMaterial carpetMaterial = new CarpetMaterial()
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoSettings(nativeMaterial, custom),
                    Height = ParseHeightSettings(nativeMaterial, custom),
                    Reflection = ParseBasicReflectionSettings(nativeMaterial, custom),
                    CarpetSettings = ParseCarpetSettings(custom.GrassParameters)
                };
                return carpetMaterial;
            case SerializedMaterialType.SELF_ILLUMINATED:
                // The emission colour and strength come only from the stored custom data; the
                // native material has no say in them.
                SelfIlluminatedMaterial selfIlluminatedMaterial = new SelfIlluminatedMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoSettings(nativeMaterial, custom),
                    Height = ParseHeightSettings(nativeMaterial, custom),
                    Transparency = ParseMaskTransparencySettings(nativeMaterial, custom),
                    Reflection = ParseBasicReflectionSettings(nativeMaterial, custom),
                    Illumination = new IlluminationSettings
                    {
                        Color = custom.EmissiveColor.ToDvec3(),
                        Strength = custom.EmissiveStrength
                    }
                };
                return selfIlluminatedMaterial;
            case SerializedMaterialType.GLASS:
                // Glass transparency is never null, unlike the generic path, because
                // ParseGlassTransparencySettings always returns a setting.
                GlassMaterial glassMaterial = new GlassMaterial
                {
                    Name = nativeMaterial.Name,
                    PersistentId = nativeMaterial.PersistentId,
                    Albedo = ParseAlbedoSettings(nativeMaterial, custom),
                    Height = ParseHeightSettings(nativeMaterial, custom),
                    Transparency = ParseGlassTransparencySettings(nativeMaterial, custom),
                    Reflection = ParseBasicReflectionSettings(nativeMaterial, custom)
                };
                return glassMaterial;
            default:
                throw new ArgumentOutOfRangeException(nameof(custom), $"Invalid {nameof(custom.Type)}: {custom.Type}");
        }
    }

    /// <summary>
    /// A missing parameter object falls back to the carpet keyword defaults; otherwise only Height
    /// and HeightVariation are carried over.
    /// </summary>
    private static CarpetSettings ParseCarpetSettings(SerializedGrassMaterial grassParameters)
    {
        if (grassParameters == null)
        {
            return CarpetSettingsKeywordsDefaults.DefaultCarpetSettings;
        }
        return new CarpetSettings
        {
            Height = grassParameters.Height,
            HeightVariation = grassParameters.HeightVariation
        };
    }

    /// <summary>
    /// Same rule as ParseCarpetSettings, but with the grass keyword defaults.
    /// </summary>
    private static GrassSettings ParseGrassSettings(SerializedGrassMaterial grassParameters)
    {
        if (grassParameters == null)
        {
            return GrassSettingsKeywordsDefaults.DefaultSettings;
        }
        return new GrassSettings
        {
            Height = grassParameters.Height,
            HeightVariation = grassParameters.HeightVariation
        };
    }

    /// <summary>
    /// Without a native texture, the albedo is the plain native colour, and stored diffuse colour,
    /// tint and fade are ignored. With one, the image always comes from the native source and size,
    /// while the stored diffuse texture only adds brightness, inversion and rotation. The result is
    /// then refined by the video check and by ImageFade.
    /// </summary>
    private static AlbedoSettings ParseAlbedoSettings(NativeMaterialData nativeMaterial, SerializedMaterial custom)
    {
        if (nativeMaterial.TextureSource == null)
        {
            return CreateColorAlbedo(nativeMaterial);
        }

        SerializedTexture? serializedDiffuseTexture = custom.DiffuseTexture;
        Texture texture = CreateImageTexture(
            nativeMaterial.TextureSource,
            nativeMaterial.TextureSize,
            serializedDiffuseTexture,
            SlotSource.ALBEDO);
        // No stored diffuse texture means there is no stored tint either, so the constant fallback
        // tint is used.
        if (serializedDiffuseTexture == null)
        {
            return new TextureAlbedoSettings
            {
                TintColor = MaterialConstants.TintColorFallback,
                Texture = texture
            };
        }

        // A stored path with a video extension replaces the image texture with a VideoTexture. The
        // transform, brightness and inversion are kept, and the native image serves as the
        // thumbnail.
        if (serializedDiffuseTexture.Filepath.IsVideoTextureFile())
        {
            VideoTexture videoTexture = new VideoTexture
            {
                Transformation = texture.Transformation,
                Brightness = texture.Brightness,
                IsInverted = texture.IsInverted,
                Slot = SlotSource.ALBEDO,
                VideoSource = new FilepathTextureSource
                {
                    Filepath = serializedDiffuseTexture.Filepath,
                },
                ThumbnailSource = nativeMaterial.TextureSource
            };
            texture = videoTexture;
        }

        // A fade below 1 blends the texture with the stored diffuse colour. For example, 0.7 gives
        // a ColoredTextureAlbedoSettings with ImageFade 0.7, while 1 or more gives a pure texture
        // with tint.
        if (custom.ImageFade < 1)
        {
            return new ColoredTextureAlbedoSettings()
        {
                ImageFade = custom.ImageFade,
                Color = custom.DiffuseColor.ToDvec3(),
                TintColor = custom.TintColor.ToDvec3(),
                Texture = texture
            };
        }

        return new TextureAlbedoSettings
        {
            TintColor = custom.TintColor.ToDvec3(),
            Texture = texture
        };
    }

    private static ColorAlbedoSettings CreateColorAlbedo(NativeMaterialData nativeMaterial)
    {
        return new ColorAlbedoSettings
        {
            Color = nativeMaterial.Color.ToDvec3()
        };
    }

    /// <summary>
    /// Checks run in a fixed order: mask texture, then solid glass, then native opacity. The first
    /// match wins, and fully opaque material without mask or glass yields null. Because solid glass
    /// is checked before opacity, it gives frosted glass even at opacity 1.
    /// </summary>
    private TransparencySettings? ParseTransparencySettings(
        NativeMaterialData nativeMaterial,
        SerializedMaterial custom)
    {
        MaskTextureTransparencySettings? maskTransparency = ParseMaskTransparencySettings(
            nativeMaterial,
            custom);

        if (maskTransparency != null)
        {
            // A mask only stays a pure cut-out while opacity is above 0.95. At 0.96 the mask is
            // returned unchanged; at 0.9 it becomes a TransparencyTextureTransparencySettings with
            // opacity 0.9 that reuses the mask image.
            if (nativeMaterial.Opacity > 0.95)
            {
                return maskTransparency;
            }

            return new TransparencyTextureTransparencySettings
            {
                Opacity = nativeMaterial.Opacity,
                TintColor = custom.TintColor.ToDvec3(),
                RefractiveIndex = custom.IndexOfRefraction,
                TransparencyTexture = maskTransparency.MaskTexture
            };
        }

        if (custom.IsSolidGlass)
        {
            return new FrostedGlassTransparencySettings
            {
                Opacity = nativeMaterial.Opacity,
                TintColor = custom.TintColor.ToDvec3(),
                RefractiveIndex = custom.IndexOfRefraction
            };
        }

        if (nativeMaterial.Opacity < 1)
        {
            return new AlphaTransparencySettings
            {
                Opacity = nativeMaterial.Opacity,
                TintColor = custom.TintColor.ToDvec3(),
                RefractiveIndex = custom.IndexOfRefraction
            };
        }

        return null;
    }

    /// <summary>
    /// A stored mask texture wins. Without one, the native albedo image is reused as the mask, but
    /// only when it has an alpha channel and no stored diffuse texture exists. Otherwise the result
    /// is null. A stored mask whose image lacks alpha still comes back, with its slot set to ALBEDO
    /// by ParseNonAlbedoTexture.
    /// </summary>
    private MaskTextureTransparencySettings? ParseMaskTransparencySettings(
        NativeMaterialData nativeMaterial,
        SerializedMaterial custom)
    {
        ImageTexture? texture = ParseNonAlbedoTexture(
            nativeMaterial.TextureSource,
            null,
            custom.MaskTexture,
            custom.MaskEmbeddedTexture,
            SlotSource.MASK);

        if (texture == null)
        {
            if (nativeMaterial.TextureSource != null
                && custom.DiffuseTexture == null
                && _alphaMaskDetector.HasAlphaChannel(nativeMaterial.TextureSource))
            {
                // Reuses the albedo image unchanged, with implicit mapping, brightness 1 and no
                // inversion, so the mask lines up with the colour texture.
                texture = new ImageTexture
                {
                    Transformation = new ImplicitTransformation(),
                    IsInverted = false,
                    Brightness = 1,
                    Slot = SlotSource.MASK,
                    ImageSource = nativeMaterial.TextureSource
                };
            }
            else
            {
                return null;
            }
        }

        return new MaskTextureTransparencySettings
        {
            MaskTexture = texture
        };
    }

    /// <summary>
    /// Uses the same mask-then-solid-glass order as ParseTransparencySettings, but with no 0.95
    /// opacity cut-off and no native alpha fallback. When nothing else matches it still returns
    /// alpha transparency with the native opacity, even at opacity 1.
    /// </summary>
    private AlphaTransparencySettings ParseGlassTransparencySettings(
        NativeMaterialData nativeMaterial,
        SerializedMaterial custom)
    {
        ImageTexture? maskTexture = ParseNonAlbedoTexture(
            nativeMaterial.TextureSource,
            null,
            custom.MaskTexture,
            custom.MaskEmbeddedTexture,
            SlotSource.MASK);

        if (maskTexture != null)
        {
            return new TransparencyTextureTransparencySettings
            {
                Opacity = nativeMaterial.Opacity,
                TintColor = custom.TintColor.ToDvec3(),
                RefractiveIndex = custom.IndexOfRefraction,
                TransparencyTexture = maskTexture
            };
        }

        if (custom.IsSolidGlass)
        {
            return new FrostedGlassTransparencySettings
            {
                Opacity = nativeMaterial.Opacity,
                TintColor = custom.TintColor.ToDvec3(),
                RefractiveIndex = custom.IndexOfRefraction
            };
        }

        return new AlphaTransparencySettings
        {
            Opacity = nativeMaterial.Opacity,
            TintColor = custom.TintColor.ToDvec3(),
            RefractiveIndex = custom.IndexOfRefraction
        };
    }

    /// <summary>
    /// Specular always comes from the stored data; metallic and roughness go through their own
    /// native-versus-stored rules.
    /// </summary>
    private FullReflectionSettings ParseFullReflectionSettings(
        NativeMaterialData nativeMaterial1,
        SerializedMaterial custom1)
    {
        return new FullReflectionSettings
        {
            Metallic = ParseMetallicSettings(nativeMaterial1, custom1), Specular = custom1.Specular,
            Roughness = ParseRoughnessSettings(nativeMaterial1, custom1),
        };
    }

    /// <summary>
    /// Same as the full reflection minus metallic, for material types that have no metallic slot.
    /// </summary>
    private BasicReflectionSettings ParseBasicReflectionSettings(
        NativeMaterialData nativeMaterialData,
        SerializedMaterial serializedMaterial)
    {
        return new BasicReflectionSettings
        {
            Specular = serializedMaterial.Specular,
            Roughness = ParseRoughnessSettings(nativeMaterialData, serializedMaterial)
        };
    }

    /// <summary>
    /// With native metalness enabled, the native factor wins. The exception is a version below 1
    /// material whose native factor equals the auto-metallic preference value within Epsilon; the
    /// stored Metallic is used instead. For example, with auto value 0.5, a native 0.5 gives
    /// custom.Metallic while a native 0.6 gives 0.6. With metalness disabled, version 1 and later
    /// give 0 and older versions give the stored value.
    /// </summary>
    private double ParseMetallicSettings(
        NativeMaterialData nativeMaterial,
        SerializedMaterial custom)
    {
        if (nativeMaterial.MetalnessEnabled)
        {
            if (custom.SketchupMaterialVersion < 1)
            {
                // The preferences are read on every call, only for old-version materials with
                // metalness enabled.
                var sketchupAutomaticEnhanceMaterialValues = _sketchupPreferencesReader.GetSketchupAutomaticEnhanceMaterialValues();
                if (sketchupAutomaticEnhanceMaterialValues.AutoMetallic
                    && sketchupAutomaticEnhanceMaterialValues.AutoMetallicValue != null
                    && Math.Abs(nativeMaterial.MetallicFactor - sketchupAutomaticEnhanceMaterialValues.AutoMetallicValue.Value) < Epsilon)
                {
                    return custom.Metallic;
                }
            }

            return nativeMaterial.MetallicFactor;
        }
        return custom.SketchupMaterialVersion >= 1 ? 0.0 : custom.Metallic;
    }

    /// <summary>
    /// Handles three cases. Native roughness enabled with a texture gives a texture setting, using
    /// the native factor as fallback. Enabled without a texture gives the native factor, subject to
    /// the same auto-enhance exception as metallic. Disabled gives a fixed 0.9 for version 1 and
    /// later, or the stored settings for older materials.
    /// </summary>
    private RoughnessSettings ParseRoughnessSettings(
        NativeMaterialData nativeMaterial,
        SerializedMaterial custom)
    {
        if (nativeMaterial.RoughnessEnabled)
        {
            if (nativeMaterial.RoughnessTextureSource != null)
            {
                // Built from the native roughness image and size before any branch, so every
                // fallback below can return it; a stored texture only adds brightness, inversion
                // and rotation here.
                ImageTexture newRoughnessTexture = CreateImageTexture(
                    nativeMaterial.RoughnessTextureSource,
                    nativeMaterial.RoughnessTextureSize,
                    custom.RoughnessTexture);
                if (custom.RoughnessTexture == null)
                {
                    return new TextureRoughnessSettings
                    {
                        RoughnessTexture = newRoughnessTexture,
                        RoughnessFallback = nativeMaterial.RoughnessFactor
                    };
                }

                // A null hint becomes empty, which makes IsNativeTextureNew false and moves on to
                // the stored texture.
                string nativeMaterialFilepath = nativeMaterial.RoughnessTextureSource.GetFilenameHint() ?? string.Empty;
                bool isNativeTextureNew = IsNativeTextureNew(custom.RoughnessTexture, nativeMaterialFilepath);
                // A native file with a different name than the stored one means the native map
                // replaced the stored one, so the stored texture is dropped.
                if (isNativeTextureNew)
                {
                    return new TextureRoughnessSettings
                    {
                        RoughnessTexture = newRoughnessTexture,
                        RoughnessFallback = nativeMaterial.RoughnessFactor
                    };
                }

                // Passes the native roughness source so that a stored file-path texture resolves
                // to the native image unless a matching embedded copy exists. A null result (for
                // example, an embedded source with no native albedo) falls back to the native
                // texture.
                ImageTexture? texture = ParseNonAlbedoTexture(
                    nativeMaterial.TextureSource,
                    nativeMaterial.RoughnessTextureSource,
                    custom.RoughnessTexture,
                    custom.RoughnessEmbeddedTexture);
                if (texture == null)
                {
                    return new TextureRoughnessSettings
                    {
                        RoughnessTexture = newRoughnessTexture,
                        RoughnessFallback = nativeMaterial.RoughnessFactor
                    };
                }

                return new TextureRoughnessSettings
                {
                    RoughnessTexture = texture,
                    RoughnessFallback = nativeMaterial.RoughnessFactor
                };
            }

            if (custom.SketchupMaterialVersion < 1)
            {
                var sketchupAutomaticEnhanceMaterialValues = _sketchupPreferencesReader.GetSketchupAutomaticEnhanceMaterialValues();
                if (sketchupAutomaticEnhanceMaterialValues.AutoRoughness
                    && sketchupAutomaticEnhanceMaterialValues.AutoRoughnessValue != null
                    && Math.Abs(nativeMaterial.RoughnessFactor - sketchupAutomaticEnhanceMaterialValues.AutoRoughnessValue.Value) < Epsilon)
                {
                    return ParseSerializedRoughnessSettings(nativeMaterial, custom);
                }
            }

            return new PlainRoughnessSettings
            {
                Roughness = nativeMaterial.RoughnessFactor,
            };
        }

        // A version 1 or later material with native roughness disabled gets a fixed roughness of
        // 0.9 instead of any stored value.
        return custom.SketchupMaterialVersion >= 1
            ? new PlainRoughnessSettings { Roughness = 0.9 }
            : ParseSerializedRoughnessSettings(nativeMaterial, custom);
    }

    /// <summary>
    /// A usable stored texture yields a texture setting with the stored roughness as fallback;
    /// otherwise it yields the plain stored roughness.
    /// </summary>
    private RoughnessSettings ParseSerializedRoughnessSettings(
        NativeMaterialData nativeMaterial,
        SerializedMaterial custom)
    {
        ImageTexture? texture = ParseNonAlbedoTexture(
            nativeMaterial.TextureSource,
            null,
            custom.RoughnessTexture,
            custom.RoughnessEmbeddedTexture);
        if (texture == null)
        {
            return new PlainRoughnessSettings { Roughness = custom.Roughness };
        }

        return new TextureRoughnessSettings
        {
            RoughnessTexture = texture,
            RoughnessFallback = custom.Roughness
        };
    }

    /// <summary>
    /// Follows the same pattern as ParseRoughnessSettings. An enabled native normal map wins unless
    /// a stored bump texture has the same file name; in that case the stored texture and its
    /// BumpMapType decide the result. Without a native normal map, version 1 and later give null,
    /// and older materials use the stored bump data.
    /// </summary>
    private HeightSettings? ParseHeightSettings(
        NativeMaterialData nativeMaterial,
        SerializedMaterial custom)
    {
        if (nativeMaterial.NormalEnabled)
        {
            // Native normal textures always use the default ROUGHNESS slot of CreateImageTexture,
            // because no slot is passed.
            ImageTexture normalTexture = CreateImageTexture(
                nativeMaterial.NormalTextureSource,
                nativeMaterial.NormalTextureSize,
                custom.BumpTexture);

            // The native NormalScale is converted once here and reused by every native-side
            // NormalHeightSettings below.
            double intensity = SketchupMaterialConversions.SketchupNormalIntensityToEltador(
                nativeMaterial.NormalScale);
            if (custom.BumpTexture == null)
            {
                return new NormalHeightSettings
                {
                    Intensity = intensity,
                    NormalTexture = normalTexture
                };
            }

            string nativeMaterialFilepath = nativeMaterial.NormalTextureSource.GetFilenameHint() ?? string.Empty;
            bool isNativeTextureNew = IsNativeTextureNew(custom.BumpTexture, nativeMaterialFilepath);
            if (isNativeTextureNew)
            {
                return new NormalHeightSettings
                {
                    Intensity = intensity,
                    NormalTexture = normalTexture
                };
            }

            ImageTexture? texture = ParseNonAlbedoTexture(
                nativeMaterial.TextureSource,
                nativeMaterial.NormalTextureSource,
                custom.BumpTexture,
                custom.BumpEmbeddedTexture);

            if (texture == null)
            {
                return new NormalHeightSettings
                {
                    Intensity = intensity,
                    NormalTexture = normalTexture
                };
            }

            // Only NORMAL keeps the converted native intensity; the other kinds use the stored
            // BumpAmount. Any other kind throws ArgumentOutOfRangeException.
            return custom.BumpMapType switch
            {
                SerializedBumpMapKind.UNDEFINED => new UnspecifiedHeightSettings
                {
                    Texture = texture,
                    Height = custom.BumpAmount
                },
                SerializedBumpMapKind.BUMP => new BumpHeightSettings
                {
                    BumpTexture = texture,
                    Amount = custom.BumpAmount
                },
                SerializedBumpMapKind.NORMAL => new NormalHeightSettings
                {
                    Intensity = intensity,
                    NormalTexture = texture
                },
                SerializedBumpMapKind.DISPLACEMENT => new DisplacementHeightSettings
                {
                    Amount = custom.BumpAmount,
                    DisplacementTexture = texture
                },
                _ => throw new ArgumentOutOfRangeException(
                    nameof(custom),
                    $"Invalid {nameof(custom.BumpMapType)}: {custom.BumpMapType}")
            };
        }

        if (custom.SketchupMaterialVersion >= 1)
        {
            // If there is no normal map in SketchUp, we don't need to set the height setting at all
            // because the default heigh setting in Eltador is equal to SketchUp
            // (Normal map respectively height setting empty).
            return null;
        }

        // A non-null result here proves custom.BumpTexture is non-null, which the UNDEFINED branch
        // below relies on.
        ImageTexture? heightTexture = ParseNonAlbedoTexture(
            nativeMaterial.TextureSource,
            null,
            custom.BumpTexture,
            custom.BumpEmbeddedTexture);
        if (heightTexture == null)
        {
            return null;
        }

        return custom.BumpMapType switch
        {
            SerializedBumpMapKind.UNDEFINED => custom.BumpTexture!.Source == SerializedTextureSource.EMBEDDED
                ? new BumpHeightSettings
                {
                    BumpTexture = heightTexture,
                    Amount = custom.BumpAmount
                }
                : new UnspecifiedHeightSettings
                {
                    Texture = heightTexture,
                    Height = custom.BumpAmount
                },
            SerializedBumpMapKind.BUMP => new BumpHeightSettings
            {
                BumpTexture = heightTexture,
                Amount = custom.BumpAmount
            },
            SerializedBumpMapKind.NORMAL => new NormalHeightSettings
            {
                Intensity = custom.NormalMapIntensity,
                NormalTexture = heightTexture
            },
            SerializedBumpMapKind.DISPLACEMENT => new DisplacementHeightSettings
            {
                Amount = custom.BumpAmount,
                DisplacementTexture = heightTexture
            },
            _ => throw new ArgumentOutOfRangeException(
                nameof(custom),
                $"Invalid {nameof(custom.BumpMapType)}: {custom.BumpMapType}")
        };
    }

    /// <summary>
    /// Returns null when no texture is stored, or when it is embedded but there is no native albedo
    /// image. Embedded textures reuse the native albedo image. File-path textures resolve in this
    /// order: a matching embedded copy, then nativeTextureSource, then the plain path.
    /// </summary>
    private ImageTexture? ParseNonAlbedoTexture(
        TextureSource? nativeAlbedoTextureSource,
        TextureSource? nativeTextureSource,
        SerializedTexture? texture,
        SerializedEmbeddedTexture? embeddedTexture,
        SlotSource embeddedSlotSource = SlotSource.ROUGHNESS)
    {
        if (texture == null)
        {
            return null;
        }

        Transformation transformation;

        // An explicit transformation always uses the stored width, height and rotation. Otherwise
        // a native albedo texture forces implicit mapping, and the stored size is used only when
        // both sides are positive; for example, a width of 0 gives implicit mapping.
        if (texture.UseExplicitTransformation)
        {
            transformation = TextureTransformationHelper.GetTransformationDouble(
                texture.Width,
                texture.Height,
                texture.Rotation);
        }
        else
        {
            if (nativeAlbedoTextureSource != null)
            {
                transformation = new ImplicitTransformation();
            }
            else
            {
                if (texture.Width > 0 && texture.Height > 0)
                {
                    transformation = TextureTransformationHelper.GetTransformationDouble(
                        texture.Width,
                        texture.Height,
                        texture.Rotation);
                }
                else
                {
                    transformation = new ImplicitTransformation();
                }
            }
        }

        if (texture.Source == SerializedTextureSource.EMBEDDED)
        {
            // An embedded texture here means the native albedo image, so it cannot be resolved
            // without one.
            if (nativeAlbedoTextureSource == null)
            {
                return null;
            }

            // In this branch the requested slot is used as given, with no alpha check even for
            // MASK.
            return new ImageTexture()
            {
                Transformation = transformation,
                Brightness = texture.Brightness,
                IsInverted = texture.IsInverted,
                Slot = embeddedSlotSource,
                ImageSource = nativeAlbedoTextureSource
            };
        }

        TextureSource textureSource = new FilepathTextureSource
        {
            Filepath = texture.Filepath
        };
        // A matching embedded copy takes precedence over the native source, and either replaces
        // the plain file path.
        if (IsEmbeddedSameAsCurrent(embeddedTexture, texture))
        {
            textureSource = embeddedTexture!.ToTextureSource();
        }
        else if (nativeTextureSource != null)
        {
            textureSource = nativeTextureSource;
        }

        SlotSource slot;
        // A mask request falls back to ALBEDO when the resolved image lacks an alpha channel.
        // Every other request, including those from the height code, gets ROUGHNESS.
        if (embeddedSlotSource == SlotSource.MASK)
        {
            slot = _alphaMaskDetector.HasAlphaChannel(textureSource)
                ? SlotSource.MASK
                : SlotSource.ALBEDO;
        }
        else
        {
            slot = SlotSource.ROUGHNESS;
        }

        return new ImageTexture
        {
            Transformation = transformation,
            Brightness = texture.Brightness,
            IsInverted = texture.IsInverted,
            Slot = slot,
            ImageSource = textureSource,
        };
    }

    /// <summary>
    /// True only when the native hint is non-empty, is more than a bare extension such as ".png",
    /// and has a different file name than the stored path. The name comparison ignores case, so
    /// "C:/a/rough.png" against "D:/b/ROUGH.PNG" gives false and the stored texture is kept.
    /// </summary>
    private bool IsNativeTextureNew(
        SerializedTexture custom,
        string nativeMaterialFilepath)
    {
        return !string.IsNullOrEmpty(nativeMaterialFilepath)
               && !Path.GetExtension(nativeMaterialFilepath).Equals(nativeMaterialFilepath)
               && !Path.GetFileName(nativeMaterialFilepath).Equals(Path.GetFileName(custom.Filepath), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The comparison is exact and case-sensitive, between the embedded hint and the full stored
    /// path.
    /// </summary>
    private static bool IsEmbeddedSameAsCurrent(
        SerializedEmbeddedTexture? embeddedTexture,
        SerializedTexture texture)
    {
        if (embeddedTexture is null)
        {
            return false;
        }

        return embeddedTexture.FilenameHint == texture.Filepath;
    }

    /// <summary>
    /// The transformation always uses the native texture size, while a missing stored texture means
    /// brightness 1, no inversion and rotation 0. If the native hint ends with the provider's
    /// fallback file name (ignoring case), the image source is dropped, leaving a texture with a
    /// null ImageSource. The slot defaults to ROUGHNESS unless a caller passes another.
    /// </summary>
    private static ImageTexture CreateImageTexture(
        TextureSource? nativeTextureSource,
        dvec2 nativeTextureSize,
        SerializedTexture? serializedTexture,
        SlotSource slot = SlotSource.ROUGHNESS)
    {
        double brightness = serializedTexture?.Brightness ?? 1;
        bool isInverted = serializedTexture?.IsInverted ?? false;
        double rotation = serializedTexture?.Rotation ?? 0;

        var transform = TextureTransformationHelper.GetTransformationDouble(
            nativeTextureSize.x,
            nativeTextureSize.y,
            rotation);

        TextureSource? textureSource = nativeTextureSource;
        string filenameHint = nativeTextureSource.GetFilenameHint() ?? string.Empty;
        if (filenameHint.EndsWith(
                SketchupFileSystemProvider.FallbackTextureFilename,
                StringComparison.OrdinalIgnoreCase))
        {
            textureSource = null;
        }

        return new ImageTexture
        {
            Transformation = transform,
            Brightness = brightness,
            IsInverted = isInverted,
            Slot = slot,
            ImageSource = textureSource
        };
    }
}
