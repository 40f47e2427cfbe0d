/*
 * Base for serializers that keep XML in a material's attribute dictionary. Objects go through
 * XmlSerializer into an XDocument so subclasses can edit it, and then become a UTF-8 string stored
 * under a dictionary key. Reading reverses this, and a failed deserialization is logged through
 * the shared Logger instead of thrown.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Materials;

public abstract class SerializedDataSerializer
{
    protected readonly ILogger Logger;

    protected SerializedDataSerializer(ILogger logger)
    {
        Logger = logger;
    }

    protected static XDocument SerializeXml(object obj, XmlSerializer serializer)
    {
        using var textStream = new MemoryStream();
        using var xmlTextWriter = new XmlTextWriter(textStream, null);

        xmlTextWriter.Formatting = Formatting.Indented;
        serializer.Serialize(xmlTextWriter, obj);

        // Rewinds the stream so XDocument.Load reads the serialized output from its start.
        textStream.Position = 0;
        return XDocument.Load(textStream);
    }

    protected static string FormatXml(XDocument doc)
    {
        using var xmlStream = new MemoryStream();
        using var xmlTextWriter = new XmlTextWriter(xmlStream, null);

        xmlTextWriter.Formatting = Formatting.Indented;
        doc.Save(xmlTextWriter);
        // Flush pushes buffered output into the stream; without it ToArray could miss the tail of
        // the document.
        xmlTextWriter.Flush();

        var xmlBytes = xmlStream.ToArray();
        return Encoding.UTF8.GetString(xmlBytes);
    }

    protected static XDocument ParseXml(string xmlData)
    {
        using var stream = new MemoryStream(Encoding.UTF8.GetBytes(xmlData));
        return XDocument.Load(stream);
    }

    protected T? DeserializeXml<T>(XDocument doc, XmlSerializer xmlSerializer)
    {
        using var mem = new MemoryStream();

        try
        {
            doc.Save(mem);
            mem.Position = 0;
            return (T?)xmlSerializer.Deserialize(mem);
        }
        catch (InvalidOperationException e) // this exception has to be catched when the desrialization fails
        {
            // Only InvalidOperationException, which XmlSerializer raises for malformed or
            // mismatched XML, is caught here; the caller then gets null for reference types.
            Logger.LogException(e);
            Logger.LogError($"Error during material deserialization, document:\r\n {doc}");
            return default;
        }
    }

    internal static void WriteToDictionary(IMaterial material, string dictionaryName, string dataKey, string data)
    {
        // Passing true creates the dictionary when it is absent, so the write always has a target;
        // an existing value under the key is replaced.
        var dictionary = material.AttributeDictionary(dictionaryName, true);
        dictionary![dataKey] = data;
    }

    internal static string? ReadFromDictionary(IMaterial material, string dictionaryName, string dataKey)
    {
        // Passing false leaves the material untouched, and a missing dictionary yields null.
        return material.AttributeDictionary(dictionaryName, false)?[dataKey];
    }
}
