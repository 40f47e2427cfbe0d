/*
 * Builds a rendering material description from imported data, pushes its values into a host
 * material, then stores the description on that material. UpdateMaterial sets the order. The
 * creator first yields the serialized form and a video thumbnail texture. UpdateNativeMaterial
 * then writes opacity, diffuse, bump, roughness and metalness, using stateful per-slot texture
 * updaters, and marks each texture's source. Only after that is the description written, so those
 * source marks become part of what is saved.
 */
using System;
using System.IO;
using Eltador.Cad.Materials;
using Eltador.Sketchup.Plugin.Materials.Colors;
using Eltador.Sketchup.Plugin.Materials.Textures;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Materials;

public class SketchupMaterialUpdater : ISketchupMaterialUpdater
{
    private readonly ISerializedMaterialSerializer _materialSerializer;
    private readonly ISketchupFileSystemProvider _fileSystemProvider;
    private readonly SerializedMaterialCreator _serializedMaterialCreator;

    /// <summary>
    /// Tolerance for AreApproximatelyEqual, which needs the difference to be strictly below it:
    /// 0.900005 counts as equal to 0.9, while 0.90002 does not.
    /// </summary>
    private const double DoubleValuePrecision = 0.00001;

    public SketchupMaterialUpdater(
        ISerializedMaterialSerializer materialSerializer,
        ISketchupFileSystemProvider fileSystemProvider,
        SerializedMaterialCreator serializedMaterialCreator)
    {
        _materialSerializer = materialSerializer;
        _fileSystemProvider = fileSystemProvider;
        _serializedMaterialCreator = serializedMaterialCreator;
    }

    /// <summary>
    /// Updates an existing native SketchUp material to match the given data from Eltador (serialized as Base64
    /// user attribute).
    /// Called when an existing material was updated through the Materials manager as well as on first import.
    /// </summary>
    public void UpdateMaterial(IMaterial material, Material data)
    {
        var (serializedMaterial, videoThumbnailTexture) = _serializedMaterialCreator.CreateSerializedMaterial(material, data);
        UpdateNativeMaterial(material, serializedMaterial, videoThumbnailTexture);
        // Runs after the native update because UpdateNativeMaterial rewrites the texture Source
        // fields of serializedMaterial. Writing it earlier would store the sources the creator
        // produced instead.
        _materialSerializer.WriteTo(serializedMaterial, material);
    }

    /// <summary>
    /// Updates the native SketchUp material to match Eltador, except for settings whose propagation into the SketchUp UI material
    /// editor causes problems. If UI propagation causes errors, it should be disabled in the SerializedMaterialCreator.
    /// </summary>
    private void UpdateNativeMaterial(
        IMaterial material,
        SerializedMaterial custom,
        TextureSource videoThumbnailTexture)
    {
        material.Alpha = custom.Opacity;

        UpdateDiffuse(material, custom, videoThumbnailTexture);

        UpdateBump(material, custom);

        UpdateRoughness(material, custom);

        UpdateMetallic(material, custom);

        // Every present non-diffuse texture starts out with an absolute file path source. The
        // diffuse block below may then switch the slots that share the diffuse file.
        if (custom.MaskTexture != null)       custom.MaskTexture.Source       = SerializedTextureSource.TEXTURE_PATH_ABSOLUTE;
        if (custom.BumpTexture != null)       custom.BumpTexture.Source       = SerializedTextureSource.TEXTURE_PATH_ABSOLUTE;
        if (custom.RoughnessTexture != null)  custom.RoughnessTexture.Source  = SerializedTextureSource.TEXTURE_PATH_ABSOLUTE;

        if (custom.DiffuseTexture != null)
        {
            // The diffuse texture is placed through the host's own texture. Any slot whose
            // Filepath equals the diffuse one, including the case where both are null, gets the
            // same source.
            custom.DiffuseTexture.Source = SerializedTextureSource.SKETCHUP;

            // If other texture slots use the same file, tell them to use SketchUp to place it as well
            if (UsesFile(custom.MaskTexture, custom.DiffuseTexture.Filepath))      custom.MaskTexture.Source       = SerializedTextureSource.SKETCHUP;
            if (UsesFile(custom.BumpTexture, custom.DiffuseTexture.Filepath))      custom.BumpTexture.Source       = SerializedTextureSource.SKETCHUP;
            if (UsesFile(custom.RoughnessTexture, custom.DiffuseTexture.Filepath)) custom.RoughnessTexture.Source  = SerializedTextureSource.SKETCHUP;
        }
    }

    private void UpdateDiffuse(
        IMaterial material,
        SerializedMaterial custom,
        TextureSource videoThumbnailTexture)
    {
        // Without a diffuse texture the material becomes a flat colour. For example, DiffuseColor
        // (200, 100, 50) gives Color (200, 100, 50, 255); the alpha byte is always opaque because
        // opacity is carried by Alpha instead.
        if (custom.DiffuseTexture == null)
        {
            // for all non-diffuse materials, refrain from resetting the texture
            if (Path.GetFileName(material.Texture?.FileName)
                    ?.IndexOf(value: "water", comparisonType: StringComparison.InvariantCultureIgnoreCase)
                > -1)
            {
                return;
            }

            // Water materials take their flat colour from WaterParameters rather than from
            // DiffuseColor.
            SerializedColor color = custom.Type == SerializedMaterialType.WATER
                ? custom.WaterParameters.WaterColor
                : custom.DiffuseColor;
            material.SetTexture(null);
            material.Color = new gvec4<byte>(color.R, color.G, color.B, 255);
            return;
        }

        // The updater starts from the material's current texture, decides in EvaluateUpdate what
        // must change and writes it in ApplyUpdateTo, so the two calls must run in this order.
        var diffuseUpdater = new StatefulDiffuseTextureUpdater(material.Texture, _fileSystemProvider)
        {
            VideoThumbnailTexture = videoThumbnailTexture,
        };

        diffuseUpdater.EvaluateUpdate(custom.DiffuseTexture);
        diffuseUpdater.ApplyUpdateTo(material);
    }

    /// <summary>
    /// Returns true if the given SerializedTexture is not null and its filepath equals to filePath.
    /// </summary>
    private static bool UsesFile(SerializedTexture? texture, string? filePath)
    {
        return texture != null && texture.Filepath == filePath;
    }

    private void UpdateBump(IMaterial material, SerializedMaterial custom)
    {
        // Normal scale is written only for NORMAL maps, even when no bump texture is present.
        if (custom.BumpMapType == SerializedBumpMapKind.NORMAL)
        {
            material.NormalScale = SketchupMaterialConversions.EltadorIntensityToSketckup(custom.NormalMapIntensity);
        }

        // A texture is applied only if one exists and the kind is not NONE. The diffuse texture
        // and the embedded bump texture are handed to the updater as context.
        if (custom.BumpTexture != null && custom.BumpMapType != SerializedBumpMapKind.NONE)
        {
            var normalUpdater = new StatefulNormalTextureUpdater(material.NormalTexture, _fileSystemProvider)
            {
                DiffuseTexture = custom.DiffuseTexture,
                EmbeddedTexture = custom.BumpEmbeddedTexture,
            };

            normalUpdater.EvaluateUpdate(custom.BumpTexture);
            normalUpdater.ApplyUpdateTo(material);
        }
        else
        {
            // Otherwise the normal texture is cleared, but only while the normal slot is enabled.
            if (material.NormalEnabled)
            {
                material.SetNormalTexture(null);
            }
        }
    }

    private void UpdateRoughness(IMaterial material, SerializedMaterial custom)
    {
        if (custom.RoughnessTexture != null)
        {
            var roughnessUpdater = new StatefulRoughnessTextureUpdater(material.RoughnessTexture, _fileSystemProvider)
            {
                DiffuseTexture = custom.DiffuseTexture,
                EmbeddedTexture = custom.RoughnessEmbeddedTexture,
            };

            roughnessUpdater.EvaluateUpdate(custom.RoughnessTexture);
            roughnessUpdater.ApplyUpdateTo(material);
        }
        else
        {
            // With a current value of 0.5 and a new value of 0.3, the factor is enabled and set to
            // 0.3. If either value is within the tolerance of 0.9, nothing beyond clearing the
            // texture happens.
            material.SetRoughnessTexture(null);
            // Only set roughness value when the decisive numbers differ and are not close to the fallback value.
            if (!IsRoughnessFallback(material.RoughnessFactor) && !IsRoughnessFallback(custom.Roughness))
            {
                material.RoughnessEnabled = true;
                material.RoughnessFactor = custom.Roughness;
            }
        }
    }

    private static void UpdateMetallic(IMaterial material, SerializedMaterial custom)
    {
        // Metalness is switched on for any value away from zero, but never switched off here. The
        // factor is always written, so 0.000005 leaves the enabled flag unchanged yet still stores
        // 0.000005.
        if (!AreApproximatelyEqual(0.0, custom.Metallic))
        {
            material.MetalnessEnabled = true;
        }

        material.MetallicFactor = custom.Metallic;
    }

    private static bool IsRoughnessFallback(double roughness)
    {
        return AreApproximatelyEqual(roughness, 0.9);
    }

    private static bool AreApproximatelyEqual(double value1, double value2)
    {
        return double.Abs(value1 - value2) < DoubleValuePrecision;
    }
}
