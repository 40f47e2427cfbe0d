/*
 * Stores extra data for height, roughness and transparency textures as XML strings in a named
 * dictionary on the material, and reads it back. WriteTextureTo takes a texture type, finds the
 * texture and its embedded data, and serializes the embedded data to XML with a version attribute
 * on the root element. It writes that XML under a key chosen from the texture type.
 * ReadTextureFrom uses the same dictionary name and key, so both directions depend on
 * GetTextureDataKey. SerializedDataSerializer supplies the XML and dictionary helpers.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Materials.Textures;

public class SerializedMaterialTextureSerializer : SerializedDataSerializer,
    ISerializedMaterialTextureSerializer
{
    public const string TextureDataDictionaryName = "Eltador.TextureData";
    public const string HeightTextureDataKey = "HeightTextureData";
    public const string RoughnessTextureDataKey = "RoughnessTextureData";
    public const string MaskTextureDataKey = "MaskTextureData";

    public const int EmbeddedTextureVersion = 1;
    public const string EmbeddedTextureVersionAttributeName = "EmbeddedTextureVersion";

    /// <summary>
    /// Created once in the static constructor and shared by every instance, for both reading and
    /// writing.
    /// </summary>
    private static readonly XmlSerializer XmlEmbeddedSerializer;

    static SerializedMaterialTextureSerializer()
    {
        XmlEmbeddedSerializer = new XmlSerializer(typeof(SerializedEmbeddedTexture));
    }

    public SerializedMaterialTextureSerializer(ILogger logger) : base(logger)
    {
    }

    private static string SerializeEmbeddedData(SerializedEmbeddedTexture texture)
    {
        XDocument doc = SerializeXml(texture, XmlEmbeddedSerializer);
        SetVersion(doc, EmbeddedTextureVersion);
        return FormatXml(doc);
    }

    private static void SetVersion(XDocument doc, int version)
    {
        // Only the root element gets the attribute; a document without a root is left unchanged.
        doc.Root?.SetAttributeValue(EmbeddedTextureVersionAttributeName, XmlConvert.ToString(version));
    }

    public void WriteTextureTo(SerializedMaterial materialData, IMaterial material,
        SerializedTextureType serializedTextureType)
    {
        var texture = materialData.GetTexture(serializedTextureType);
        var embeddedTexture = materialData.GetEmbeddedTexture(serializedTextureType);

        // Nothing is written, and any value stored earlier stays in place, when either part is
        // missing or the texture source is NONE.
        if (texture == null || embeddedTexture == null || texture.Source == SerializedTextureSource.NONE)
        {
            return;
        }

        string key = GetTextureDataKey(serializedTextureType);
        string value = SerializeEmbeddedData(embeddedTexture);
        WriteToDictionary(material, TextureDataDictionaryName, key, value);
    }

    public SerializedEmbeddedTexture? ReadTextureFrom(IMaterial material, SerializedTextureType serializedTextureType)
    {
        string key = GetTextureDataKey(serializedTextureType);
        string? value = ReadFromDictionary(material, TextureDataDictionaryName, key);

        if (value == null)
        {
            return null;
        }

        var doc = ParseXml(value);

        return DeserializeXml<SerializedEmbeddedTexture>(doc, XmlEmbeddedSerializer);
    }

    private static string GetTextureDataKey(SerializedTextureType serializedTextureType)
    {
        // Transparency is stored under the mask key; every other type throws here, so it is
        // rejected on both reads and writes.
        return serializedTextureType switch
        {
            SerializedTextureType.Height => HeightTextureDataKey,
            SerializedTextureType.Roughness => RoughnessTextureDataKey,
            SerializedTextureType.Transparency => MaskTextureDataKey,
            _ => throw new ArgumentOutOfRangeException(nameof(serializedTextureType), serializedTextureType,
                "Embedding texture type not supported")
        };
    }
}
