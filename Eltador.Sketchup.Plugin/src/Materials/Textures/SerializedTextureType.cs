/*
 * Names the extra texture kinds kept in serialized material data.
 */
namespace Eltador.Sketchup.Plugin.Materials.Textures
{
    public enum SerializedTextureType
    {
        Height,
        Roughness,
        Transparency
    }
}
