/*
 * Names the three texture kinds that can be extracted from host materials.
 */
using Eltador.Cad.Materials;
using Eltador.Localization;
using Eltador.Sketchup.Plugin.Materials.Textures;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Materials
{
    public enum SketchupTextureType
    {
        Albedo,
        Diffuse = Albedo,
        Roughness,
        Normal,
    }
}
