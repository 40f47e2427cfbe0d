/*
 * Declares converting native host material data into a common material, or null.
 */
using Eltador.Cad.Materials;

namespace Eltador.Sketchup.Plugin.Materials
{
    public interface ISketchupNativeMaterialParser
    {
        Material? ParseNativeMaterial(NativeMaterialData nativeMaterial);
    }
}
