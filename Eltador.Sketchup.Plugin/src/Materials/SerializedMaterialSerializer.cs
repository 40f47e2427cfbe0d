/*
 * Reads and writes a SerializedMaterial on a host material by splitting the work between two
 * serializers. One handles the record's attribute fields and the other its three embedded
 * textures.
 */
using Eltador.Sketchup.Plugin.Materials.Textures;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Materials;

public class SerializedMaterialSerializer : ISerializedMaterialSerializer
{
    private readonly ISerializedMaterialAttributeSerializer _attributeSerializer;
    private readonly ISerializedMaterialTextureSerializer _textureSerializer;

    public SerializedMaterialSerializer(ISerializedMaterialAttributeSerializer attributeSerializer, ISerializedMaterialTextureSerializer textureSerializer)
    {
        _attributeSerializer = attributeSerializer;
        _textureSerializer = textureSerializer;
    }

    /// <summary>
    /// When no attribute record is found, the result is null and no textures are read. Otherwise
    /// the three embedded slots are replaced by what the texture serializer returns for height,
    /// roughness and transparency.
    /// </summary>
    public SerializedMaterial? ReadFrom(IMaterial material)
    {
        var serializedMaterial = _attributeSerializer.ReadFrom(material);
        if (serializedMaterial != null)
        {
            serializedMaterial.BumpEmbeddedTexture = _textureSerializer.ReadTextureFrom(material, SerializedTextureType.Height);
            serializedMaterial.RoughnessEmbeddedTexture = _textureSerializer.ReadTextureFrom(material, SerializedTextureType.Roughness);
            serializedMaterial.MaskEmbeddedTexture = _textureSerializer.ReadTextureFrom(material, SerializedTextureType.Transparency);
        }
        return serializedMaterial;
    }

    /// <summary>
    /// Textures are written before the attributes, with one call per slot.
    /// </summary>
    public void WriteTo(SerializedMaterial materialData, IMaterial material)
    {
        _textureSerializer.WriteTextureTo(materialData, material, SerializedTextureType.Height);
        _textureSerializer.WriteTextureTo(materialData, material, SerializedTextureType.Roughness);
        _textureSerializer.WriteTextureTo(materialData, material, SerializedTextureType.Transparency);
        _attributeSerializer.WriteTo(materialData, material);
    }
}
