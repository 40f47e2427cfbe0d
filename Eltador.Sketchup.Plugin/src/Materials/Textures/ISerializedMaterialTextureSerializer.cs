/*
 * Declares writing one kind of extra texture from serialized material data onto a host material,
 * and reading it back as an embedded texture or null.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Materials.Textures
{
    public interface ISerializedMaterialTextureSerializer
    {
        void WriteTextureTo(SerializedMaterial materialData, IMaterial material, SerializedTextureType serializedTextureType);
        SerializedEmbeddedTexture? ReadTextureFrom(IMaterial material, SerializedTextureType serializedTextureType);
    }
}
