/*
 * Turns host materials into renderer material data. Each material is first read into a snapshot of
 * its colour, opacity, texture, metalness, roughness and normal settings. If the host material
 * also carries stored renderer settings, the serialized parser merges them with the snapshot;
 * otherwise the native parser converts the snapshot alone. Errors fall back in two steps: a failed
 * merge uses the native result, and any other failure gives a fallback material named after the
 * host material. Textures come from the extractor, through a cache unless the uncached native
 * option is asked for, or as 1x1 colour bitmaps when no option is given.
 */
using Eltador.Cad;
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.Materials;
using Eltador.Materials;
using Eltador.Sketchup.Plugin.Exceptions;
using Eltador.Sketchup.Plugin.Extensions;
using Eltador.Sketchup.Plugin.Logging;
using Eltador.Sketchup.Plugin.Materials.Colors;
using Eltador.Sketchup.Plugin.Materials.Textures;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Eltador.Sketchup.Plugin.Materials;

public class SketchupMaterialParser : ISketchupMaterialParser
{
        private readonly ISerializedMaterialSerializer _materialSerializer;
        private readonly ISketchupTextureExtractor _textureExtractor;
        private readonly SketchupTextureCache _textureCache;
        private readonly ISketchupExportIdGenerator _exportIdGenerator;
        private readonly ISketchupNativeMaterialParser _nativeMaterialParser;
        private readonly ISketchupSerializedMaterialParser _serializedMaterialParser;
        private readonly ILogger _logger;

        public SketchupMaterialParser(ISerializedMaterialSerializer materialSerializer,
                                ISketchupTextureExtractor textureExtractor,
                                SketchupTextureCache textureCache,
                                ISketchupExportIdGenerator exportIdGenerator,
                                ISketchupNativeMaterialParser nativeMaterialParser,
                                ISketchupSerializedMaterialParser serializedMaterialParser,
                                ILogger logger)
        {
                _materialSerializer = materialSerializer;
                _textureExtractor = textureExtractor;
                _textureCache = textureCache;
                _exportIdGenerator = exportIdGenerator;
                _nativeMaterialParser = nativeMaterialParser;
                _serializedMaterialParser = serializedMaterialParser;
                _logger = logger;
        }

        /// <summary>
        /// Parses every material in the model with inline-or-cached textures, keyed by the id the
        /// export generator assigns. Materials that share an id overwrite one another, so the last
        /// one wins. Cancellation is checked before each material, so a cancelled run throws and
        /// returns nothing. Progress is reported as (done, total) after each material, e.g. (3,
        /// 10).
        /// </summary>
        public Dictionary<ExportId, WorldGraphMaterial> ParseAllMaterialsAndTextures(IModel model, Action<Tuple<int, int>> progress, CancellationToken cancellationToken)
        {
            Dictionary<ExportId, WorldGraphMaterial> result = new();

            var allMaterials = model.Materials.GetAllMaterials();

            int i = 0;
            foreach (var material in allMaterials)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var exportId = _exportIdGenerator.Export(material);

                result[exportId] = (WorldGraphMaterial)ParseMaterial(material, TextureSourceOption.BitmapReadInlineOrCache);

                progress?.Invoke(new Tuple<int, int>(++i, allMaterials.Length));
            }

            return result;
        }

        /// <summary>
        /// Parses the materials of another document and keeps the caller's keys. It uses a parser
        /// built from the same dependencies but with the supplied id generator. Each result's
        /// persistent-id path gets the external document's id in front.
        /// </summary>
        public Dictionary<ExportId, WorldGraphMaterial> ParseAllMaterialsFromExternalDocument(IReadOnlyDictionary<ExportId, IMaterial> materials,
                                                                                              ISketchupExportIdGenerator idGenerator,
                                                                                              string externalDocumentPersistentId,
                                                                                              CancellationToken cancellationToken)
        {
                var parser = new SketchupMaterialParser(_materialSerializer,
                                                         _textureExtractor,
                                                         _textureCache,
                                                         idGenerator,
                                                         _nativeMaterialParser,
                                                         _serializedMaterialParser,
                                                         _logger
                );

                Dictionary<ExportId, WorldGraphMaterial> result = new();

                foreach (var material in materials)
                {
                        cancellationToken.ThrowIfCancellationRequested();

                        var parsedMaterial = parser.ParseMaterial(material.Value, TextureSourceOption.BitmapReadInlineOrCache);

                        // Prepends the external document id, so ["m1"] becomes [docId, "m1"], and
                        // an empty id array becomes just [docId].
                        var persistentIds = new string[parsedMaterial.PersistentId.Length + 1];
                        persistentIds[0] = externalDocumentPersistentId;
                        // Copies the original ids into slots 1 onward, because slot 0 already
                        // holds the external id.
                        parsedMaterial.PersistentId.CopyTo(persistentIds.AsSpan().Slice(1, persistentIds.Length - 1));
                        parsedMaterial.PersistentId = persistentIds;

                        result[material.Key] = (WorldGraphMaterial)parsedMaterial;
                }

                return result;
        }

        /// <summary>
        /// Reads the stored settings once and reports their version, or null when there are none.
        /// It then reuses them for parsing, so the host material is not read twice.
        /// </summary>
        public Material ParseMaterial(IMaterial material, TextureSourceOption? textureSourceOption, out int? serializedSketchupMaterialVersion)
        {
                serializedSketchupMaterialVersion = null;
                SerializedMaterial? customMaterial = _materialSerializer.ReadFrom(material);
                if (customMaterial is not null)
                {
                        serializedSketchupMaterialVersion = customMaterial.SketchupMaterialVersion;
                }

                return ParseMaterial(material, textureSourceOption, customMaterial);
        }

        public Material ParseMaterial(IMaterial material, TextureSourceOption? textureSourceOption)
        {
                SerializedMaterial? customMaterial = _materialSerializer.ReadFrom(material);

                return ParseMaterial(material, textureSourceOption, customMaterial);
        }

        private Material ParseMaterial(IMaterial material, TextureSourceOption? textureSourceOption, SerializedMaterial? customMaterial)
        {
            try
            {
                // Native data is read before the stored settings are looked at. A failure here
                // therefore skips the merge and goes straight to the fallback material.
                NativeMaterialData nativeMaterial = ReadNativeMaterial(material, textureSourceOption);

                if (customMaterial is not null)
                {
                    try
                    {
                        // A merge failure is logged and falls through to the native parse of the
                        // same snapshot, so bad stored settings do not block the native result.
                        return _serializedMaterialParser.ParseNativeAndCustomMaterial(nativeMaterial, customMaterial);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException(ex, $"Failed to parse custom material \"{material.Name}\". Using the native material instead.", LogLevel.Error);
                    }
                }

                return _nativeMaterialParser.ParseNativeMaterial(nativeMaterial);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, $"Failed to parse material \"{material.Name}\". Using the fallback material instead.", LogLevel.Error);
                // Last resort: an exception from reading or native parsing is logged and replaced
                // by a fallback named after the host material, rather than being passed on to the
                // caller.
                return MaterialConstants.CreateFallbackMaterial(material.Name);
            }
        }

        private NativeMaterialData ReadNativeMaterial(IMaterial material, TextureSourceOption? textureSourceOption)
        {
                var name = material.Name;
                var color = material.Color;
                var colorSerialized = new SerializedColor(color.r, color.g, color.b);
                var opacity = material.Alpha;
                var texture = material.Texture;
                TextureSource? textureSource = null;
                // A texture counts only when one is present and the material type is non-zero.
                // Otherwise TextureSource and TextureSize stay empty, even if a texture object
                // exists.
                var hasTexture = texture is not null && material.MaterialType != 0;
                if (hasTexture)
                {
                        // With an option set, the albedo image is extracted, through the cache
                        // where allowed. With no option, a 1x1 bitmap of the material colour is
                        // used, so preview reads never extract images.
                        textureSource = textureSourceOption != null ? ExtractTexture(material, textureSourceOption.Value, SketchupTextureType.Albedo) : CreateBitmapTextureSource(color, texture!);
                }

                double ReadMetalness()
                {
                        // Metalness reads as 0 while it is disabled, whatever factor the host
                        // holds.
                        return material.MetalnessEnabled ? material.MetallicFactor : 0;
                }

                (double, TextureSource?, dvec2) ReadRoughness()
                {
                        if (!material.RoughnessEnabled)
                        {
                                // Disabled roughness defaults to 0.9, with no texture and a zero
                                // size.
                                return (0.9, null, new dvec2());
                        }

                        var roughnessTexture = material.RoughnessTexture;
                        if (roughnessTexture == null)
                        {
                                // Enabled roughness without a texture uses the host factor alone
                                // and leaves the size at zero.
                                return (material.RoughnessFactor, null, new dvec2());
                        }

                        var textureSource = textureSourceOption.HasValue ? ExtractTexture(material, textureSourceOption.Value, SketchupTextureType.Roughness) : CreateBitmapTextureSource(color, roughnessTexture);
                        // The size is the host texture's own width and height, whichever source
                        // was chosen above.
                        var roughnessTextureSize = new dvec2(material.RoughnessTexture.Width, material.RoughnessTexture.Height);
                        return (material.RoughnessFactor, textureSource, roughnessTextureSize);
                }

                (double, TextureSource?, dvec2) ReadNormal()
                {
                        if (!material.NormalEnabled)
                        {
                                // Disabled normals default to a scale of 1.0. The scale is passed
                                // on in host units and is not converted here.
                                return (1.0, null, new dvec2());
                        }

                        var normalTexture = material.NormalTexture;
                        if (normalTexture == null)
                        {
                                return (material.NormalScale, null, new dvec2());
                        }

                        var textureSource = textureSourceOption.HasValue ? ExtractTexture(material, textureSourceOption.Value, SketchupTextureType.Normal) : CreateBitmapTextureSource(color, normalTexture);
                        var normalTextureSize = new dvec2(material.NormalTexture.Width, material.NormalTexture.Height);
                        return (material.NormalScale, textureSource, normalTextureSize);
                }

                var (roughness, roughnessTextureSource, roughnessTextureSize) = ReadRoughness();
                var (normalScale, normalTextureSource, normalTextureSize) = ReadNormal();

                // A missing or empty host persistent id gives an empty array, which the
                // external-document path then extends.
                return new NativeMaterialData
                {
                        Name = name,
                        PersistentId = string.IsNullOrEmpty(material.PersistentId) ? Array.Empty<string>() : new[] { material.PersistentId },
                        Color = colorSerialized,
                        Opacity = opacity,
                        TextureSource = hasTexture ? textureSource : null,
                        TextureSize = !hasTexture ? new dvec2() : new dvec2(texture!.Width, texture.Height),
                        MetalnessEnabled = material.MetalnessEnabled,
                        MetallicFactor = ReadMetalness(),

                        RoughnessEnabled = material.RoughnessEnabled,
                        RoughnessFactor = roughness,
                        RoughnessTextureSource = roughnessTextureSource,
                        RoughnessTextureSize = roughnessTextureSize,

                        NormalEnabled = material.NormalEnabled,
                        NormalScale = normalScale,
                        NormalTextureSource = normalTextureSource,
                        NormalTextureSize = normalTextureSize,
                };
        }

        /// <summary>
        /// Builds a single BGRA pixel from the material colour with full alpha. For example, colour
        /// (r 200, g 100, b 50) gives the bytes [50, 100, 200, 255]. Only the texture's file name
        /// is kept, as a hint.
        /// </summary>
        private static BitmapTextureSource CreateBitmapTextureSource(gvec4<byte> color, ITexture texture)
        {
                return new BitmapTextureSource
                {
                        Bitmap = new byte[] { color.b, color.g, color.r, 255 },
                        FilenameHint = texture!.FileName,
                        PixelFormat = PixelFormat.BGRA32,
                        PixelHeight = 1,
                        PixelWidth = 1
                };
        }

        private TextureSource ExtractTexture(IMaterial material, TextureSourceOption textureSourceOption, SketchupTextureType sketchupTextureType)
        {
                // The uncached native option and the file content option bypass the cache in both
                // directions: nothing is looked up and the result is not stored, so a cached bitmap
                // never stands in for the file's bytes.
                if (textureSourceOption is TextureSourceOption.NativeUncached or TextureSourceOption.FileContent)
                {
                        return _textureExtractor.ExtractTexture(material, textureSourceOption, sketchupTextureType);
                }

                // The cache is keyed by material and texture type, so the albedo, roughness and
                // normal images of one material are cached separately. On a miss, the extracted
                // source is stored for later calls.
                if (!_textureCache.TryGetCachedTexture(material, sketchupTextureType, out var textureSource))
                {
                        textureSource = _textureExtractor.ExtractTexture(material, textureSourceOption, sketchupTextureType);

                        _textureCache.StoreTexture(material, textureSource, sketchupTextureType);
                }

                return textureSource;
        }
}
