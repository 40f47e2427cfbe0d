/*
 * Maps a serialized texture kind to the matching embedded or referenced texture on a
 * SerializedMaterial, so callers can handle the height, roughness and transparency slots through
 * one parameter.
 */
using System;
using Eltador.Sketchup.Plugin.Materials.Textures;

namespace Eltador.Sketchup.Plugin.Materials;

public static class SerializedMaterialExtensions
{
    /// <summary>
    /// Height selects the bump slot and Transparency the mask slot. Any other kind throws
    /// ArgumentOutOfRangeException, and a supported slot that was never filled returns null.
    /// </summary>
    public static SerializedEmbeddedTexture? GetEmbeddedTexture(this SerializedMaterial material, SerializedTextureType serializedTextureType)
    {
        return serializedTextureType switch
        {
            SerializedTextureType.Height => material.BumpEmbeddedTexture,
            SerializedTextureType.Roughness => material.RoughnessEmbeddedTexture,
            SerializedTextureType.Transparency => material.MaskEmbeddedTexture,
            _ => throw new ArgumentOutOfRangeException(nameof(serializedTextureType), serializedTextureType, "Embedding texture type not supported")
        };
    }

    public static SerializedTexture? GetTexture(this SerializedMaterial material, SerializedTextureType serializedTextureType)
    {
        return serializedTextureType switch
        {
            SerializedTextureType.Height => material.BumpTexture,
            SerializedTextureType.Roughness => material.RoughnessTexture,
            SerializedTextureType.Transparency => material.MaskTexture,
            _ => throw new ArgumentOutOfRangeException(nameof(serializedTextureType), serializedTextureType, "Texture type not supported")
        };
    }
}
