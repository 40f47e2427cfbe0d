/*
 * Declares combining native material data with serialized extra data into one common material, or
 * null.
 */
using Eltador.Cad.Materials;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Materials
{
    public interface ISketchupSerializedMaterialParser
    {
        Material? ParseNativeAndCustomMaterial(NativeMaterialData nativeMaterial, SerializedMaterial custom);
    }
}
