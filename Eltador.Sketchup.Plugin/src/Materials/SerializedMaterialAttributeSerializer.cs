/*
 * Reads and writes a material's renderer settings as versioned XML in the Eltador.Material
 * attribute dictionary. Writing serializes a SerializedMaterial and stamps the root with Version 5
 * and SketchupMaterialVersion 1. Reading parses the stored string, drops a legacy type attribute,
 * and runs each upgrade step from the stored version up to the current one on the raw XDocument.
 * It then deserializes and fills defaults that older data left unset. A new format change needs a
 * new UpdateMethods entry keyed by the next version and a higher CurrentVersion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Materials;

public class SerializedMaterialAttributeSerializer : SerializedDataSerializer, ISerializedMaterialAttributeSerializer
{
    public const string DictionaryName = "Eltador.Material";
    public const string DataKey = "MaterialData";
    public const string VersionAttributeName = "Version";
    public const string SketchupVersionAttributeName = "SketchupMaterialVersion";

    public const int SketchupMaterialVersion = 1;
    public const int SketchupPhotoRealMaterialVersion = 1;

    /// <summary>
    /// Must equal the highest key in UpdateMethods, because Update looks up every version from the
    /// stored one plus 1 up to this value.
    /// </summary>
    public const int CurrentVersion = 5;
    /// <summary>
    /// Key n converts a document from version n-1 to version n.
    /// </summary>
    private static readonly Dictionary<int, Action<XDocument>> UpdateMethods = [];

    private static readonly XmlSerializer XmlSerializer;

    static SerializedMaterialAttributeSerializer()
    {
        // Built once in the static constructor and shared by every instance and call.
        XmlSerializer = new XmlSerializer(typeof(SerializedMaterial));

        UpdateMethods[1] = ConvertGlossyToRoughness;
        UpdateMethods[2] = ConvertGrassParameters;
        UpdateMethods[3] = SetOverrideWindSettingsDefault;
        UpdateMethods[4] = ConvertBumpMapKind;
        UpdateMethods[5] = ConvertV1Type;
    }

    public SerializedMaterialAttributeSerializer(ILogger logger) : base(logger) { }

    internal static string Serialize(SerializedMaterial material)
    {
        static void SetVersion(XDocument doc, int version)
        {
            doc.Root?.SetAttributeValue(VersionAttributeName, XmlConvert.ToString(version));
        }

        static void SetSketchupMaterialVersion(XDocument doc, int version)
        {
            doc.Root?.SetAttributeValue(SketchupVersionAttributeName, XmlConvert.ToString(version));
        }

        // The root attributes are set on the XDocument after serialization; the
        // SketchupMaterialVersion property is XmlIgnore, so the constant 1 is written whatever
        // that property holds.
        var doc = SerializeXml(material, XmlSerializer);

        SetVersion(doc, CurrentVersion);
        SetSketchupMaterialVersion(doc, SketchupMaterialVersion);

        return FormatXml(doc);
    }

    internal SerializedMaterial? Deserialize(string data)
    {
        static void RemoveLegacyMacTypeAttribute(XDocument doc)
        {
            if (doc.Root is null)
            {
                return;
            }

            // Matches both the local name and the value case-insensitively, so a prefixed type
            // attribute with the value SketchupMaterial is removed too.
            var type = doc.Root.Attributes().FirstOrDefault(
                e => string.Equals(e.Name.LocalName, "type", StringComparison.OrdinalIgnoreCase)
                  && string.Equals(e.Value, "SketchupMaterial", StringComparison.OrdinalIgnoreCase)
            );
            type?.Remove();
        }

        static int GetVersion(XDocument doc)
        {
            var versionAttribute = doc.Root?.Attribute(VersionAttributeName);

            if (versionAttribute is not null)
            {
                return XmlConvert.ToInt32(versionAttribute.Value);
            }

            return 0;
        }

        static int GetSketchupMaterialVersion(XDocument doc)
        {
            var materialVersionAttribute = doc.Root?.Attribute(SketchupVersionAttributeName);
            if (materialVersionAttribute is not null)
            {
                return XmlConvert.ToInt32(materialVersionAttribute.Value);
            }

            return 0;
        }

        void Update(XDocument doc, int startVersion, int targetVersion)
        {
            // Runs one step per version in ascending order, e.g. stored version 3 runs steps 4 and
            // 5, a missing Version attribute counts as 0 and runs all five, and version 5 or
            // higher runs none.
            for (var i = startVersion + 1; i <= targetVersion; i++)
            {
                UpdateMethods[i](doc);
            }
        }

        var doc = ParseXml(data);

        RemoveLegacyMacTypeAttribute(doc);

        var version = GetVersion(doc);
        Update(doc, version, CurrentVersion);

        // Read after the upgrade steps, which never touch this attribute; a missing attribute
        // gives 0.
        var sketchupMaterialVersion = GetSketchupMaterialVersion(doc);

        var materialData = DeserializeXml<SerializedMaterial>(doc, XmlSerializer);
        if (materialData is null)
        {
            return null;
        }

        ProcessDeserializedData(materialData);

        materialData.SketchupMaterialVersion = sketchupMaterialVersion;

        return materialData;
    }

    // Changes to parsed data (should be merged into main version update once/when deprecated types are removed)
    private static void ProcessDeserializedData(SerializedMaterial material)
    {
        // Only one branch runs, so a WATER material never receives grass defaults; parameters that
        // are already present are kept as stored.
        if (material.Type == SerializedMaterialType.WATER && material.WaterParameters is null)
        {
            material.WaterParameters = SerializedWaterMaterial.GetDefault();
        }
        else if (material is { Type: SerializedMaterialType.GRASS or SerializedMaterialType.CARPET, GrassParameters: null })
        {
            material.GrassParameters = SerializedGrassMaterial.GetDefault();
        }

        // Backwards compatibility
        if (material.BumpMapType == SerializedBumpMapKind.NONE && material.BumpTexture is not null)
        {
            // A stored bump texture whose kind is NONE is given the kind BUMP.
            material.BumpMapType = SerializedBumpMapKind.BUMP;
        }

        // Backwards compatibility
        if (material.Type == SerializedMaterialType.GENERIC && material.EmissiveStrength > 0)
        {
            // Goes through the Type setter, so TypeV1 also becomes SELF_ILLUMINATED, e.g. GENERIC
            // with EmissiveStrength 0.5 is promoted, while GENERIC with 0 stays GENERIC.
            material.Type = SerializedMaterialType.SELF_ILLUMINATED;
        }
    }

    public SerializedMaterial? ReadFrom(IMaterial material)
    {
        var data = ReadFromDictionary(material, DictionaryName, DataKey);
        // Without a stored dictionary or data the caller gets null, the same result as for data
        // that fails to deserialize.
        if (data is null)
        {
            return null;
        }

        return Deserialize(data);
    }

    public void WriteTo(SerializedMaterial materialData, IMaterial material)
    {
        var data = Serialize(materialData);
        // Replaces any earlier data under the same key.
        WriteToDictionary(material, DictionaryName, DataKey, data);
    }

    private static void ConvertGlossyToRoughness(XDocument doc)
    {
        var glossyTex = doc.Root?.Element("GlossyTexture");

        if (glossyTex is not null)
        {
            // Renaming keeps the element's children. The IsInverted flag is then flipped, e.g.
            // true becomes false, and an element without the flag is only renamed.
            glossyTex.Name = "RoughnessTexture";

            var glossyTexInvertedNode = glossyTex.Element("IsInverted");

            if (glossyTexInvertedNode is not null)
            {
                var glossyTexIsInverted = XmlConvert.ToBoolean(glossyTexInvertedNode.Value);
                glossyTexInvertedNode.Value = XmlConvert.ToString(!glossyTexIsInverted);
            }
        }
    }

    private static void ConvertGrassParameters(XDocument doc)
    {
        var grassParameters = doc.Root?.Element("GrassParameters");
        if (grassParameters is not null)
        {
            var heightElement = grassParameters.Element("Height")!;
            var heightVariationElement = grassParameters.Element("HeightVariation")!;

            // Both values must parse as integers, and each is divided by ten, e.g. 25 becomes 2.5
            // and 7 becomes 0.7.
            var height = XmlConvert.ToInt32(heightElement.Value);
            var heightVariation = XmlConvert.ToInt32(heightVariationElement.Value);

            heightElement.Value = XmlConvert.ToString(height / 10d);
            heightVariationElement.Value = XmlConvert.ToString(heightVariation / 10d);
        }
    }

    private static void SetOverrideWindSettingsDefault(XDocument doc)
    {
        var waterParameters = doc.Root?.Element("WaterParameters");

        if (waterParameters is null)
        {
            return;
        }

        // Water data saved before version 3 always gets OverrideWindSettings true, whereas
        // GetDefault sets it only when default wind settings exist.
        waterParameters.Add(new XElement("OverrideWindSettings", XmlConvert.ToString(true)));
    }

    private static void ConvertBumpMapKind(XDocument doc)
    {
        var bumpMapType = doc.Root?.Element("BumpMapType");

        if (bumpMapType is null)
        {
            return;
        }

        // Only the two old names are renamed; BUMP, NORMAL, NONE or any other value is left as it
        // is.
        if (bumpMapType.Value == "HEIGHT_MAP")
        {
            bumpMapType.Value = "BUMP";
        }
        else if (bumpMapType.Value == "NORMAL_MAP")
        {
            bumpMapType.Value = "NORMAL";
        }
    }

    private static void ConvertV1Type(XDocument doc)
    {
        var typeV1 = doc.Root?.Element("Type");

        // An existing TypeV5 wins. Otherwise the old Type text is copied, and it parses because
        // every V1 name also exists in SerializedMaterialType.
        if (doc.Root?.Element("TypeV5") is null && typeV1 is not null)
        {
            doc.Root?.SetElementValue("TypeV5", typeV1.Value);
        }
    }
}
