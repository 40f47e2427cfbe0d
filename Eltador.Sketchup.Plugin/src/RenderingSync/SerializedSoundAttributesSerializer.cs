/*
 * Stores sounds as XML text in a component definition's attribute dictionary and reads them back,
 * as SerializedLightAttributesSerializer does for lights.
 */
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync;

public class SerializedSoundAttributesSerializer
{
    private static readonly XmlSerializer XmlSerializer = new(typeof(SerializedSound));

    public const string DictionaryName = "Eltador.Sound";
    public const string DataKey = "SoundData";

    public string Serialize(SerializedSound sound)
    {
        using var stream = new MemoryStream();
        using (var xmlTextWriter = new XmlTextWriter(stream, null) { Formatting = Formatting.Indented })
        {
            XmlSerializer.Serialize(xmlTextWriter, sound);
        }
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    /// <summary>Malformed or unrecognised XML gives null.</summary>
    public SerializedSound? Deserialize(string data)
    {
        try
        {
            using var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(data));
            return (SerializedSound?)XmlSerializer.Deserialize(memoryStream);
        }
        catch (InvalidOperationException)
        {
            return null;
        }
    }

    public SerializedSound? ReadFrom(IComponentDefinition definition)
    {
        var data = definition.AttributeDictionary(DictionaryName, false)?[DataKey];
        return data is null ? null : Deserialize(data);
    }

    public void WriteTo(IComponentDefinition definition, SerializedSound sound)
    {
        definition.AttributeDictionary(DictionaryName, true)[DataKey] = Serialize(sound);
        definition.Behavior.NoScaleMask = ScaleMask.NoScale;
    }
}
