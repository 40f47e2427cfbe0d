/*
 * Declares extracting a texture from a host material, either as a texture source chosen by an
 * option and texture type, or as file content that may be null.
 */
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.Materials;
using Eltador.Cad.PathResolving;
using Eltador.Sketchup.Plugin.Materials.Textures;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Materials.Textures
{
    public interface ISketchupTextureExtractor
    {
        TextureSource ExtractTexture(IMaterial material, TextureSourceOption textureSourceOption, SketchupTextureType textureType);
        FileContentTextureSource? ExtractTextureAsFileContent(IMaterial material, SketchupTextureType textureType);
    }
}
