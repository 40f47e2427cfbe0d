/*
 * Extension methods on IMaterial: one builds a readable label for image-based materials, and the
 * other picks one of the material's textures by texture type.
 */
using System;
using System.IO;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Materials;

public static class IMaterialExtensions
{
    public static string GetProperDisplayName(this IMaterial _material)
    {
        if (!_material.DisplayName.StartsWith("Image"))
        {
            return _material.DisplayName;
        }

        try
        {
            // Appends the texture's file name only for an image material whose Name equals its
            // DisplayName, e.g. Image with texture C:\tex\brick.jpg gives Image brick.jpg; any
            // exception while reading the texture falls back to the plain DisplayName.
            if (_material.MaterialType == MaterialType.Image && _material.Name == _material.DisplayName)
            {
                var fileName = Path.GetFileName(_material.Texture.FileName);
                return $"{_material.DisplayName} {fileName}";
            }
        }
        catch { }

        return _material.DisplayName;
    }

    public static ITexture GetMaterialTexture(this IMaterial material, SketchupTextureType textureType)
    {
        // Any type other than Albedo, Roughness or Normal throws ArgumentOutOfRangeException.
        return textureType switch
        {
            SketchupTextureType.Albedo => material.Texture,
            SketchupTextureType.Roughness => material.RoughnessTexture,
            SketchupTextureType.Normal => material.NormalTexture,
            _ => throw new ArgumentOutOfRangeException(nameof(textureType), textureType, null)
        };
    }
}
