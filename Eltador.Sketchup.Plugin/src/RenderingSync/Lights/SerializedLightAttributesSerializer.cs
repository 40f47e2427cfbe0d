/*
 * Stores lights as indented XML text in a component definition's attribute dictionary and reads
 * them back. One static XmlSerializer for the base type, given every subtype, lets a single root
 * element carry any light kind under its XmlType name. ReadFrom and WriteTo wrap Deserialize and
 * Serialize with the dictionary lookup.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Eltador.Sketchup.Plugin.RenderingSync.Lights
{
    public class SerializedLightAttributesSerializer
    {
        /// <summary>
        /// Every SerializedLight subtype must be listed here, or the serializer cannot write or
        /// read it.
        /// </summary>
        private static readonly Type[] XmlSerializerExtraTypes =
        {
            typeof(SerializedPointLight),
            typeof(SerializedSpotLight),
            typeof(SerializedIesLight),
            typeof(SerializedLinearLight),
            typeof(SerializedRectangularLight),
            typeof(SerializedDiskLight)
        };

        /// <summary>
        /// Built once and shared, since constructing an XmlSerializer is costly.
        /// </summary>
        private static readonly XmlSerializer XmlSerializer = new XmlSerializer(typeof(SerializedLight), XmlSerializerExtraTypes);

        public const string DictionaryName = "Eltador.Light";
        public const string DataKey = "LightData";

        public string Serialize(SerializedLight light)
        {
            // XmlTextWriter with a null encoding writes UTF-8, which matches the decoding of the
            // bytes below.
            using (var stream = new MemoryStream())
            using (var xmlTextWriter = new XmlTextWriter(stream, null))
            {
                xmlTextWriter.Formatting = Formatting.Indented;

                XmlSerializer.Serialize(xmlTextWriter, light);

                var bytes = stream.ToArray();
                return Encoding.UTF8.GetString(bytes);
            }
        }

        /// <summary>
        /// XmlSerializer reports malformed or unrecognised XML as InvalidOperationException, which
        /// becomes a null result; other exceptions propagate.
        /// </summary>
        public SerializedLight Deserialize(string data)
        {
            try
            {
                var serializedLightData = Encoding.UTF8.GetBytes(data);
                using (var memoryStream = new MemoryStream(serializedLightData))
                {
                    var light = (SerializedLight)XmlSerializer.Deserialize(memoryStream);
                    SanitizeSketchupLight(ref light);
                    return light;
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        public SerializedLight ReadFrom(IComponentDefinition definition)
        {
            // A missing dictionary or key yields null without parsing, and XML that fails to parse
            // also yields null.
            var data = definition.AttributeDictionary(DictionaryName, false)?[DataKey];
            return data is null ? null : Deserialize(data);
        }

        public void WriteTo(IComponentDefinition definition, SerializedLight light)
        {
            var serializedLight = Serialize(light);
            definition.AttributeDictionary(DictionaryName, true)[DataKey] = serializedLight;
            // Besides storing the data, every write sets the definition's scale behavior to
            // ScaleMask.NoScale.
            definition.Behavior.NoScaleMask = ScaleMask.NoScale;
        }

        private void SanitizeSketchupLight(ref SerializedLight light)
        {
            // An object of exactly the base type becomes a point light with the same luminosity,
            // so callers always get a concrete light kind; subtypes pass through unchanged.
            if (light.GetType() == typeof(SerializedLight))
            {
                light = new SerializedPointLight() { Luminosity = light.Luminosity };
            }
        }
    }
}
