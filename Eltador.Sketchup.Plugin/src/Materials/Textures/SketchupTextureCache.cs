/*
 * Remembers the texture source last extracted for each SketchUp texture object, so it can be
 * reused instead of extracted again. A lookup gets the material's texture of the given type, uses
 * it as the dictionary key, and then asks the stored entry whether it still fits the material.
 * Diffuse textures of colorized materials are stored with the colorize type and colour they had at
 * store time. Changing either of these makes the entry stop matching.
 */
using System.Collections.Generic;
using Eltador.Cad.Materials;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Materials.Textures;

public class SketchupTextureCache
{
    private readonly Dictionary<ITexture, CachedTexture> _cachedTextures = new Dictionary<ITexture, CachedTexture>();

    public bool TryGetCachedTexture(IMaterial material, SketchupTextureType textureType, out TextureSource textureSource)
    {
        var texture = material.GetMaterialTexture(textureType);
        // A material without a texture of this type never hits the cache, and textureSource comes
        // back null.
        if (texture is not null && _cachedTextures.TryGetValue(texture, out var cachedTexture) && cachedTexture.Matches(material, textureType))
        {
            textureSource = cachedTexture.TextureSource;
            return true;
        }

        textureSource = null;
        return false;
    }

    public void StoreTexture(IMaterial material, TextureSource textureSource, SketchupTextureType textureType)
    {
        var texture = material.GetMaterialTexture(textureType);
        // Replaces any earlier entry for the same texture object, so later lookups compare against
        // the newest material state.
        _cachedTextures[texture] = CachedTexture.Create(material, textureSource, textureType);
    }

    private class CachedTexture
    {
        public TextureSource TextureSource { get; private init; }

        public virtual bool Matches(IMaterial material, SketchupTextureType textureType)
        {
            // Plain entries always match for non-diffuse types; for diffuse they match only while
            // the material is a TextureWriter material.
            return textureType != SketchupTextureType.Diffuse ||
                   material.MaterialType is MaterialType.TextureWriter;
        }

        public static CachedTexture Create(IMaterial material, TextureSource textureSource, SketchupTextureType textureType)
        {
            if (textureType != SketchupTextureType.Diffuse || material.MaterialType is MaterialType.TextureWriter)
            {
                return new CachedTexture()
                {
                    TextureSource = textureSource
                };
            }

            return new ColorizedCachedTexture()
            {
                TextureSource = textureSource,
                ColorizeType = material.ColorizeType,
                Color = material.Color
            };
        }
    }

    private class ColorizedCachedTexture : CachedTexture
    {
        public ColorizeType ColorizeType { get; init; }
        public gvec4<byte> Color { get; init; }

        public override bool Matches(IMaterial material, SketchupTextureType textureType)
        {
            // All four conditions must hold, so switching the material away from Colorize also
            // turns the entry into a miss.
            return textureType == SketchupTextureType.Diffuse &&
                   material.MaterialType is MaterialType.Colorize &&
                   material.ColorizeType == ColorizeType &&
                   material.Color == Color;
        }
    }
}
