/*
 * Declares reading and writing serialized extra material data kept as attributes on a host
 * material.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Materials
{
    public interface ISerializedMaterialAttributeSerializer
    {
        SerializedMaterial ReadFrom(IMaterial material);
        void WriteTo(SerializedMaterial materialData, IMaterial material);
    }
}
