/*
 * XML shape of the renderer's settings for one material, with root element SketchupMaterial.
 * Colors are held as SerializedColor objects but written through string proxy properties via
 * ColorSerializer, while embedded textures and the material version stay out of the XML. Water and
 * grass parameters are nested elements. The material type is stored twice, in an older Type
 * element and a newer TypeV5 element, and the Type property is the single entry point for both.
 */
using System;
using System.Xml.Serialization;
using Eltador.Sketchup.Plugin.Materials.Colors;
using Eltador.Sketchup.Plugin.Materials.Textures;

namespace Eltador.Sketchup.Plugin.Materials;

[Serializable]
[XmlRoot("SketchupMaterial")]
public class SerializedMaterial
{
    /// <summary>
    /// The explicit numbers keep this older enum's values fixed; it has no GLASS member.
    /// </summary>
    [Serializable]
    public enum SerializedMaterialTypeV1
    {
        GENERIC = 0,
        GRASS = 1,
        WATER = 2,
        FOLIAGE = 3,
        CLEARCOAT = 4,
        CARPET = 5,
        SELF_ILLUMINATED = 6
    }

    /// <summary>
    /// Written through the Type setter; when a stored document lacks TypeV5, the upgrade step
    /// copies this element's text into TypeV5.
    /// </summary>
    [XmlElement(ElementName = "Type")]
    public SerializedMaterialTypeV1 TypeV1 { get; set; }

    [XmlElement(ElementName = "TypeV5")]
    public SerializedMaterialType TypeV5 { get; set; }

    /// <summary>
    /// The getter returns only TypeV5. The setter also writes a V1 value: matching names map
    /// across, and GLASS or any unlisted value becomes GENERIC, e.g. setting GLASS stores TypeV1
    /// GENERIC and TypeV5 GLASS.
    /// </summary>
    [XmlIgnore]
    public SerializedMaterialType Type
    {
        get => TypeV5;
        set
        {
            TypeV1 = value switch
            {
                SerializedMaterialType.GENERIC => SerializedMaterialTypeV1.GENERIC,
                SerializedMaterialType.GRASS => SerializedMaterialTypeV1.GRASS,
                SerializedMaterialType.WATER => SerializedMaterialTypeV1.WATER,
                SerializedMaterialType.FOLIAGE => SerializedMaterialTypeV1.FOLIAGE,
                SerializedMaterialType.CLEARCOAT => SerializedMaterialTypeV1.CLEARCOAT,
                SerializedMaterialType.CARPET => SerializedMaterialTypeV1.CARPET,
                SerializedMaterialType.SELF_ILLUMINATED => SerializedMaterialTypeV1.SELF_ILLUMINATED,
                SerializedMaterialType.GLASS => SerializedMaterialTypeV1.GENERIC,
                _ => SerializedMaterialTypeV1.GENERIC,
            };

            TypeV5 = value;
        }
    }

    public double Opacity { get; set; }

    [XmlIgnore]
    public SerializedColor DiffuseColor { get; set; }
    [XmlElement("DiffuseColor")]
    public string DiffuseColorString  // this need for serialization
    {
        // Round-trips the color through ColorSerializer, so the XML holds a string and
        // DiffuseColor is rebuilt when it is read.
        get => ColorSerializer.FromColor(DiffuseColor);
        set => DiffuseColor = ColorSerializer.ToColor(value);
    }

    public double ImageFade { get; set; }

    [XmlIgnore]
    public SerializedColor EmissiveColor { get; set; }
    [XmlElement("EmissiveColor")]
    public string EmissiveColorString  // this need for serialization
    {
        get => ColorSerializer.FromColor(EmissiveColor);
        set => EmissiveColor = ColorSerializer.ToColor(value);
    }
    public double EmissiveStrength { get; set; }

    [XmlIgnore]
    public SerializedColor TintColor { get; set; }
    [XmlElement("TintColor")]
    public string TintColorString  // this need for serialization
    {
        get => ColorSerializer.FromColor(TintColor);
        set => TintColor = ColorSerializer.ToColor(value);
    }

    public double Roughness { get; set; }
    public double BumpAmount { get; set; }

    public double NormalMapIntensity { get; set; }

    public double Metallic { get; set; }
    public double Specular { get; set; }
    public double IndexOfRefraction { get; set; }
    public bool IsSolidGlass { get; set; }
    public SerializedBumpMapKind BumpMapType { get; set; }

    public double TextureWidth { get; set; }
    public double TextureHeight { get; set; }

    public SerializedTexture DiffuseTexture { get; set; } = null!;
    public SerializedTexture BumpTexture { get; set; } = null!;
    public SerializedTexture RoughnessTexture { get; set; } = null!;
    public SerializedTexture MaskTexture { get; set; } = null!;

    /// <summary>
    /// XmlSerializer skips the embedded textures, so they exist only in memory and do not survive a
    /// write followed by a read.
    /// </summary>
    [XmlIgnore]
    public SerializedEmbeddedTexture BumpEmbeddedTexture { get; set; } = null!;
    [XmlIgnore]
    public SerializedEmbeddedTexture RoughnessEmbeddedTexture { get; set; } = null!;
    [XmlIgnore]
    public SerializedEmbeddedTexture MaskEmbeddedTexture { get; set; } = null!;

    public SerializedWaterMaterial WaterParameters { get; set; } = null!;

    public SerializedGrassMaterial GrassParameters { get; set; } = null!;

    /// <summary>
    /// Not written as an element; Deserialize fills it from the root SketchupMaterialVersion
    /// attribute, or 0 when that attribute is absent.
    /// </summary>
    [XmlIgnore] public int SketchupMaterialVersion { get; set; }
}
