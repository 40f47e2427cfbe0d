/*
 * Turns one Cad material into a SerializedMaterial by switching on the material's concrete type
 * and copying its albedo, height, reflection, transparency and type-specific settings onto a
 * record that starts from fixed defaults. CreateSerializedMaterial builds a fresh
 * SingleMaterialCreator for each call, so neither the record nor the video thumbnail it collects
 * is ever shared between materials. Texture settings become SerializedTexture references, and
 * their image data is embedded separately. Bitmap sources are pulled from the native material
 * through the texture extractor, file paths are read from disk, and failures are logged and leave
 * the embedded slot null. Albedo is applied first because later textures read the diffuse texture
 * for their size and to skip re-embedding the same file.
 */
using System;
using Eltador.Cad.Materials;
using Eltador.FileSystem;
using Eltador.Materials;
using Eltador.Materials.Textures;
using Eltador.Materials.Colors;
using Eltador.Sketchup.Plugin.Materials.Colors;
using Eltador.Sketchup.Plugin.Materials.Textures;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Texture = Eltador.Cad.Materials.Texture;
using ColorAlbedoSettings = Eltador.Cad.Materials.ColorAlbedoSettings;

namespace Eltador.Sketchup.Plugin.Materials;

public class SerializedMaterialCreator
{
    private readonly ISketchupTextureExtractor _sketchupTextureExtractor;
    private readonly IFileSystemProvider _fileSystemProvider;
    private readonly ILogger _logger;

    public SerializedMaterialCreator(
        ISketchupTextureExtractor sketchupTextureExtractor,
        IFileSystemProvider fileSystemProvider,
        ILogger logger)
    {
        _sketchupTextureExtractor = sketchupTextureExtractor;
        _fileSystemProvider = fileSystemProvider;
        _logger = logger;
    }

    /// <summary>
    /// Returns the filled record with the thumbnail of the last video texture met while building
    /// it, or null when no texture was a video. Exceptions outside the logged embedding paths
    /// propagate to the caller, such as an unsupported texture source or a colour that isn't
    /// explicit.
    /// </summary>
    public (SerializedMaterial material, TextureSource? videoThumbnailSource) CreateSerializedMaterial(IMaterial nativeMaterial, Cad.Materials.Material material)
    {
        var singleMaterial = new SingleMaterialCreator(_sketchupTextureExtractor, _fileSystemProvider, _logger);
        singleMaterial.Apply(nativeMaterial, material);
        return (singleMaterial.Material, singleMaterial.VideoThumbnailSource);
    }

    /// <summary>
    /// Holds the state of one conversion: the record being filled and the thumbnail source, both
    /// written as the Apply overloads run.
    /// </summary>
    private class SingleMaterialCreator
    {
        private readonly ISketchupTextureExtractor _sketchupTextureExtractor;
        private readonly IFileSystemProvider _fileSystemProvider;
        private readonly ILogger _logger;

        /// <summary>
        /// These values survive whenever the material's settings don't touch them. For example, a
        /// WaterMaterial only sets WaterParameters, so its opacity stays 1, roughness 0.9 and
        /// specular 0.5.
        /// </summary>
        public SerializedMaterial Material { get; } = new()
        {
            // Set the defaults
            Opacity = 1,
            DiffuseColor = SerializedColor.FromDvec3(MaterialConstants.AlbedoColorFallback),
            TintColor = SerializedColor.FromDvec3(MaterialConstants.TintColorFallback),
            Roughness = 0.9,
            Specular = 0.5,
            ImageFade = 1
        };

        public SingleMaterialCreator(
            ISketchupTextureExtractor sketchupTextureExtractor,
            IFileSystemProvider fileSystemProvider,
            ILogger logger)
        {
            _sketchupTextureExtractor = sketchupTextureExtractor;
            _fileSystemProvider = fileSystemProvider;
            _logger = logger;
        }

        /// <summary>
        /// Overwritten each time CreateTexture meets a VideoTexture. With a video diffuse texture
        /// and a video bump texture, the bump's thumbnail is the one kept.
        /// </summary>
        public TextureSource? VideoThumbnailSource { get; private set; }

        /// <summary>
        /// Every branch applies Albedo before Height, Reflection and Transparency, because the
        /// later texture helpers read Material.DiffuseTexture for default width, height and
        /// rotation and for the same-file check. Transparency runs after Albedo, so its tint
        /// replaces the albedo tint. A material type matched by no case leaves Type and every
        /// default untouched.
        /// </summary>
        public void Apply(IMaterial nativeMaterial, Cad.Materials.Material material)
        {
            switch (material)
            {
                case CarpetMaterial carpet:
                    Material.Type = SerializedMaterialType.CARPET;
                    Apply(carpet.Albedo);
                    Apply(carpet.Height, nativeMaterial);
                    Apply(carpet.Reflection, nativeMaterial);
                    Apply(carpet.CarpetSettings);
                    break;
                case ClearcoatMaterial clearcoat:
                    Material.Type = SerializedMaterialType.CLEARCOAT;
                    Apply(clearcoat.Albedo);
                    Apply(clearcoat.Height, nativeMaterial);
                    Apply(clearcoat.Reflection, nativeMaterial);
                    break;
                case DefaultMaterial defaultMaterial:
                    Material.Type = SerializedMaterialType.GENERIC;
                    Apply(defaultMaterial.Albedo);
                    Apply(defaultMaterial.Height, nativeMaterial);
                    Apply(defaultMaterial.Reflection, nativeMaterial);
                    Apply(defaultMaterial.Transparency);
                    break;
                case FoliageMaterial foliageMaterial:
                    Material.Type = SerializedMaterialType.FOLIAGE;
                    Apply(foliageMaterial.Albedo);
                    Apply(foliageMaterial.Height, nativeMaterial);
                    Apply(foliageMaterial.Reflection, nativeMaterial);
                    Apply(foliageMaterial.Transparency);
                    break;
                case GrassMaterial grass:
                    Material.Type = SerializedMaterialType.GRASS;
                    Apply(grass.Albedo);
                    Apply(grass.Height, nativeMaterial);
                    Apply(grass.Reflection, nativeMaterial);
                    Apply(grass.GrassSettings);
                    break;
                case SelfIlluminatedMaterial selfIlluminatedMaterial:
                    Material.Type = SerializedMaterialType.SELF_ILLUMINATED;
                    Apply(selfIlluminatedMaterial.Albedo);
                    Apply(selfIlluminatedMaterial.Height, nativeMaterial);
                    Apply(selfIlluminatedMaterial.Reflection, nativeMaterial);
                    Apply(selfIlluminatedMaterial.Transparency);
                    Apply(selfIlluminatedMaterial.Illumination);
                    break;
                // Water skips the albedo, height and reflection helpers, so only its water
                // parameters are filled.
                case WaterMaterial water:
                    Material.Type = SerializedMaterialType.WATER;
                    Apply(water);
                    break;
                case GlassMaterial glass:
                    Material.Type = SerializedMaterialType.GLASS;
                    Apply(glass.Albedo);
                    Apply(glass.Height, nativeMaterial);
                    Apply(glass.Reflection, nativeMaterial);
                    Apply(glass.Transparency);
                    break;
            }
        }

        /// <summary>
        /// Only ExplicitColor sources are supported. Any other ColorSource makes the cast throw
        /// InvalidCastException, which is not caught here.
        /// </summary>
        private static SerializedColor Serialize(ColorSource colorSource)
        {
            return SerializedColor.FromDvec3(((ExplicitColor)colorSource).Color);
        }

        /// <summary>
        /// A coloured texture sets colour, fade, tint and texture. A texture albedo keeps the
        /// default diffuse colour and image fade. A plain colour keeps the default tint and adds no
        /// texture. Any other albedo type changes nothing.
        /// </summary>
        private void Apply(AlbedoSettings albedo)
        {
            switch (albedo)
            {
                case ColoredTextureAlbedoSettings albedoSettings:
                    Material.DiffuseColor = Serialize(albedoSettings.Color);
                    Material.ImageFade = albedoSettings.ImageFade;
                    Material.TintColor = Serialize(albedoSettings.TintColor);
                    Material.DiffuseTexture = CreateTexture(albedoSettings.Texture);
                    break;
                case TextureAlbedoSettings albedoSettings:
                    Material.TintColor = Serialize(albedoSettings.TintColor);
                    Material.DiffuseTexture = CreateTexture(albedoSettings.Texture);
                    break;
                case ColorAlbedoSettings albedoSettings:
                    Material.DiffuseColor = Serialize(albedoSettings.Color);
                    break;
            }
        }

        /// <summary>
        /// Bump and displacement write BumpAmount, while normal maps write NormalMapIntensity.
        /// BumpMapType records the kind, so a reader knows which of the two values applies. The
        /// texture reference and its embedded copy come from the same texture's source.
        /// </summary>
        private void Apply(HeightSettings height, IMaterial material)
        {
            switch (height)
            {
                case BumpHeightSettings heightSettings:
                    Material.BumpAmount = heightSettings.Amount;
                    Material.BumpMapType = SerializedBumpMapKind.BUMP;
                    Material.BumpTexture = CreateTexture(heightSettings.BumpTexture);
                    Material.BumpEmbeddedTexture = CreateEmbeddedTexture(heightSettings.BumpTexture.ImageSource, material, SketchupTextureType.Normal);
                    break;
                case NormalHeightSettings heightSettings:
                    Material.NormalMapIntensity = heightSettings.Intensity;
                    Material.BumpMapType = SerializedBumpMapKind.NORMAL;
                    Material.BumpTexture = CreateTexture(heightSettings.NormalTexture);
                    Material.BumpEmbeddedTexture = CreateEmbeddedTexture(heightSettings.NormalTexture.ImageSource, material, SketchupTextureType.Normal);
                    break;
                case DisplacementHeightSettings heightSettings:
                    Material.BumpAmount = heightSettings.Amount;
                    Material.BumpMapType = SerializedBumpMapKind.DISPLACEMENT;
                    Material.BumpTexture = CreateTexture(heightSettings.DisplacementTexture);
                    Material.BumpEmbeddedTexture = CreateEmbeddedTexture(heightSettings.DisplacementTexture.ImageSource, material, SketchupTextureType.Normal);
                    break;
            }
        }

        private void Apply(BasicReflectionSettings reflection, IMaterial material)
        {
            // A texture roughness still stores its scalar fallback in Roughness, so the record
            // keeps a usable value without the texture. An unmatched roughness type keeps the
            // default 0.9.
            switch (reflection.Roughness)
            {
                case PlainRoughnessSettings roughnessSettings:
                    Material.Roughness = roughnessSettings.Roughness;
                    break;
                case TextureRoughnessSettings roughnessSettings:
                    Material.RoughnessTexture = CreateTexture(roughnessSettings.RoughnessTexture);
                    Material.RoughnessEmbeddedTexture = CreateEmbeddedTexture(roughnessSettings.RoughnessTexture.ImageSource, material, SketchupTextureType.Roughness);
                    Material.Roughness = roughnessSettings.RoughnessFallback;
                    break;
            }
            // Written for every roughness kind, replacing the 0.5 default.
            Material.Specular = reflection.Specular;
        }

        /// <summary>
        /// Same roughness handling as the basic overload, with Metallic added. Which overload runs
        /// depends on the declared type of each material's Reflection property.
        /// </summary>
        private void Apply(FullReflectionSettings reflection, IMaterial material)
        {
            switch (reflection.Roughness)
            {
                case PlainRoughnessSettings roughnessSettings:
                    Material.Roughness = roughnessSettings.Roughness;
                    break;
                case TextureRoughnessSettings roughnessSettings:
                    Material.RoughnessTexture = CreateTexture(roughnessSettings.RoughnessTexture);
                    Material.RoughnessEmbeddedTexture = CreateEmbeddedTexture(roughnessSettings.RoughnessTexture.ImageSource, material, SketchupTextureType.Roughness);
                    Material.Roughness = roughnessSettings.RoughnessFallback;
                    break;
            }
            Material.Metallic = reflection.Metallic;
            Material.Specular = reflection.Specular;
        }

        /// <summary>
        /// Texture transparency sets both a scalar opacity and a mask. Alpha and frosted glass set
        /// no mask, and frosted glass also marks the record as solid glass.
        /// </summary>
        private void Apply(TransparencySettings transparency)
        {
            switch (transparency)
            {
                case TransparencyTextureTransparencySettings transparencySettings:
                    Material.Opacity = transparencySettings.Opacity;
                    Material.TintColor = Serialize(transparencySettings.TintColor);
                    Material.IndexOfRefraction = transparencySettings.RefractiveIndex;
                    Material.MaskTexture = CreateTexture(transparencySettings.TransparencyTexture);
                    // This overload embeds without the native material. A BitmapTextureSource mask
                    // therefore reaches the inner switch and throws ArgumentException rather than
                    // being extracted.
                    Material.MaskEmbeddedTexture = CreateEmbeddedTexture(transparencySettings.TransparencyTexture.ImageSource);
                    break;
                case FrostedGlassTransparencySettings transparencySettings:
                    Material.Opacity = transparencySettings.Opacity;
                    Material.TintColor = Serialize(transparencySettings.TintColor);
                    Material.IndexOfRefraction = transparencySettings.RefractiveIndex;
                    Material.IsSolidGlass = true;
                    break;
                case AlphaTransparencySettings transparencySettings:
                    Material.Opacity = transparencySettings.Opacity;
                    Material.TintColor = Serialize(transparencySettings.TintColor);
                    Material.IndexOfRefraction = transparencySettings.RefractiveIndex;
                    break;
                case MaskTextureTransparencySettings transparencySettings:
                    // A mask-only transparency carries no refractive index, so 1.5 is written.
                    // Opacity and tint stay as set before, which for a fresh record means opacity
                    // 1.
                    Material.IndexOfRefraction = 1.5;
                    Material.MaskTexture = CreateTexture(transparencySettings.MaskTexture);
                    Material.MaskEmbeddedTexture = CreateEmbeddedTexture(transparencySettings.MaskTexture.ImageSource);
                    break;
            }
        }

        private void Apply(IlluminationSettings illumination)
        {
            Material.EmissiveColor = Serialize(illumination.Color);
            Material.EmissiveStrength = illumination.Strength;
        }

        /// <summary>
        /// Carpet and grass share the grass parameter block, and both copy only height and height
        /// variation.
        /// </summary>
        private void Apply(CarpetSettings carpet)
        {
            Material.GrassParameters = new SerializedGrassMaterial
            {
                Height = carpet.Height,
                HeightVariation = carpet.HeightVariation
            };
        }

        private void Apply(GrassSettings grass)
        {
            Material.GrassParameters = new SerializedGrassMaterial
            {
                Height = grass.Height,
                HeightVariation = grass.HeightVariation
            };
        }

        private void Apply(WaterMaterial water)
        {
            var waterMaterial = new SerializedWaterMaterial
            {
                CausticsIntensity = water.CausticsIntensity,
                WaveScale = water.WaveScale,
                WaterColor = Serialize(water.WaterColor),
                WaveHeight = water.WaveHeight
            };
            // Without overrides, the flag stays false and the wind fields keep their default
            // values.
            if (water.WindSettingsOverrides != null)
            {
                waterMaterial.OverrideWindSettings = true;
                waterMaterial.WindDirectionAngle = water.WindSettingsOverrides.DirectionAngle;
                waterMaterial.WindIntensity = water.WindSettingsOverrides.Intensity;
            }
            Material.WaterParameters = waterMaterial;
        }

        /// <summary>
        /// A video texture is stored as an image texture whose source is the video's own source, so
        /// the serialized path or hint points at the video. Its thumbnail is recorded separately.
        /// Any other Texture subtype throws ArgumentException.
        /// </summary>
        private SerializedTexture CreateTexture(Texture imageOrVideo)
        {
            switch (imageOrVideo)
            {
                case ImageTexture image:
                    return CreateTexture(image);
                case VideoTexture video:
                    VideoThumbnailSource = video.ThumbnailSource;
                    var imageTexture = new ImageTexture
                    {
                        IsInverted = video.IsInverted,
                        Brightness = video.Brightness,
                        Transformation = video.Transformation,
                        Slot = video.Slot,
                        ImageSource = video.VideoSource
                    };
                    return CreateTexture(imageTexture);
                default:
                    throw new ArgumentException($"Invalid texture: {imageOrVideo}", nameof(imageOrVideo));
            }
        }

        private SerializedTexture CreateTexture(ImageTexture image)
        {
            SerializedTexture? serializedTexture;
            // File paths are stored as absolute paths. Bitmap and file-content sources are marked
            // as host-provided and keep only their filename hint, since their image data is
            // embedded separately.
            switch (image.ImageSource)
            {
                case FilepathTextureSource filepath:
                    serializedTexture = new SerializedTexture
                    {
                        Source = SerializedTextureSource.TEXTURE_PATH_ABSOLUTE,
                        Filepath = filepath.Filepath,
                        Brightness = image.Brightness,
                        IsInverted = image.IsInverted
                    };
                    break;
                case BitmapTextureSource bitmap:
                    serializedTexture = new SerializedTexture
                    {
                        Source = SerializedTextureSource.SKETCHUP,
                        Filepath = bitmap.FilenameHint,
                        Brightness = image.Brightness,
                        IsInverted = image.IsInverted
                    };
                    break;
                case FileContentTextureSource fileContent:
                    serializedTexture = new SerializedTexture
                    {
                        Source = SerializedTextureSource.SKETCHUP,
                        Filepath = fileContent.FilenameHint,
                        Brightness = image.Brightness,
                        IsInverted = image.IsInverted
                    };
                    break;
                default:
                    throw new ArgumentException("Invalid texture source", nameof(image));
            }

            // An explicit transformation is split into width, height and rotation. Otherwise size
            // and rotation are copied from the current diffuse texture, or 0 when there is none.
            // While the diffuse texture itself is being built it is not yet assigned, so it gets
            // whatever DiffuseTexture held before.
            if (image.Transformation is ExplicitTransformation transformation)
            {
                serializedTexture.UseExplicitTransformation = true;
                var decomposedTransformation = TextureTransformationHelper.DecomposeTransformation(transformation.Transformation);
                serializedTexture.Width = decomposedTransformation.Width;
                serializedTexture.Height = decomposedTransformation.Height;
                serializedTexture.Rotation = decomposedTransformation.RotationAngle;
            }
            else
            {
                serializedTexture.UseExplicitTransformation = false;
                serializedTexture.Width = Material.DiffuseTexture?.Width ?? 0;
                serializedTexture.Height = Material.DiffuseTexture?.Height ?? 0;
                serializedTexture.Rotation = Material.DiffuseTexture?.Rotation ?? 0;
            }

            return serializedTexture;
        }

        /// <summary>
        /// The single-argument overload rejects bitmap sources, so for those the texture of the
        /// given kind is extracted from the native material as file content and embedded from that.
        /// An extraction failure is logged and yields null. Other sources go straight to the
        /// single-argument overload, which repeats the same-file check.
        /// </summary>
        private SerializedEmbeddedTexture? CreateEmbeddedTexture(TextureSource imageSource, IMaterial nativeMaterial, SketchupTextureType sketchupTextureType)
        {
            var newTextureFilenameHint = imageSource.GetFilenameHint();
            // Example: a diffuse texture with Filepath wood.png and a bump source hinted wood.png
            // returns null, so no second copy of that file is embedded. Both strings must be
            // non-empty for the match to count.
            var previousTextureFilepath = Material.DiffuseTexture?.Filepath;
            // When texture should embed the same file, don't resave anything from Sketchup - keep the original file
            if (!string.IsNullOrEmpty(previousTextureFilepath) && !string.IsNullOrEmpty(newTextureFilenameHint) && newTextureFilenameHint.Equals(previousTextureFilepath))
                return null;

            switch (imageSource)
            {
                case BitmapTextureSource _:
                    try
                    {
                        var fileContentTextureSource = _sketchupTextureExtractor.ExtractTextureAsFileContent(nativeMaterial, sketchupTextureType);
                        return CreateEmbeddedTexture(fileContentTextureSource);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException(ex);
                        return null;
                    }
                default:
                    return CreateEmbeddedTexture(imageSource);
            }
        }

        private SerializedEmbeddedTexture? CreateEmbeddedTexture(TextureSource imageSource)
        {
            var newTextureFilenameHint = imageSource.GetFilenameHint();
            // Same skip rule as the three-argument overload, so a mask texture reaching here
            // directly is also not embedded when it names the diffuse file.
            var previousTextureFilepath = Material.DiffuseTexture?.Filepath;
            // When texture should embed the same file, don't resave anything - keep the original file
            if (!string.IsNullOrEmpty(previousTextureFilepath) && !string.IsNullOrEmpty(newTextureFilenameHint) && newTextureFilenameHint.Equals(previousTextureFilepath))
                return null;

            // Stays null when the file path does not exist, so a missing file quietly produces no
            // embedded texture.
            SerializedEmbeddedTexture? serializedEmbeddedTexture = null;

            switch (imageSource)
            {
                case FilepathTextureSource filepath:
                    try
                    {
                        // Read errors are logged and give null rather than failing the whole
                        // conversion.
                        if (_fileSystemProvider.Exists(filepath.Filepath))
                        {
                            // The image type is inferred from the file extension, and the full
                            // path becomes the filename hint.
                            var bytes = _fileSystemProvider.ReadAllBytes(filepath.Filepath);
                            serializedEmbeddedTexture = new SerializedEmbeddedTexture
                            {
                                FilenameHint = filepath.Filepath,
                                Content = new SerializedEmbeddedContent
                                {
                                    ImageType = BitmapEncodingHelper.FromFileExtension(System.IO.Path.GetExtension(filepath.Filepath)),
                                    Content = bytes
                                }
                            };
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException(ex);
                        return null;
                    }
                    break;
                // File content is embedded as given, without touching the file system.
                case FileContentTextureSource fileContent:
                    serializedEmbeddedTexture = new SerializedEmbeddedTexture
                    {
                        FilenameHint = fileContent.FilenameHint,
                        Content = new SerializedEmbeddedContent
                        {
                            ImageType = fileContent.ImageType,
                            Content = fileContent.Content
                        }
                    };
                    break;
                // Bitmap sources must already have been converted by the three-argument overload
                // before they reach this point.
                case BitmapTextureSource _:
                    throw new ArgumentException("This texture source cannot be BitmapTextureSource", nameof(imageSource));
                default:
                    throw new ArgumentException("Invalid texture source", nameof(imageSource));
            }

            return serializedEmbeddedTexture;
        }
    }
}
