/*
 * Holds the water-specific part of a serialized material in an XML-serializable form, with a
 * default built from the water keyword preset.
 */
using Eltador.Materials.Colors;
using Eltador.Materials;
using GlmSharp;
using Eltador.Sketchup.Plugin.Materials.Colors;
using System;
using System.Xml.Serialization;

namespace Eltador.Sketchup.Plugin.Materials;

[Serializable]
public class SerializedWaterMaterial
{
    /// <summary>
    /// Only the string form is written to XML, and its setter converts the string back through
    /// ColorSerializer.
    /// </summary>
    [XmlIgnore]
    public SerializedColor WaterColor { get; set; }
    [XmlElement("WaterColor")]
    public string WaterColorString
    {
        get => ColorSerializer.FromColor(WaterColor);
        set => WaterColor = ColorSerializer.ToColor(value);
    }

    public bool OverrideWindSettings { get; set; }
    public double WindIntensity { get; set; }
    public double WindDirectionAngle { get; set; }
    public double WaveHeight { get; set; }
    public double WaveScale { get; set; }
    public double CausticsIntensity { get; set; }

    /// <summary>
    /// Takes colour, wave and caustics values from the preset and wind values from the fallback,
    /// with the override off. The colour cast requires the preset colour to be an ExplicitColor.
    /// </summary>
    public static SerializedWaterMaterial GetDefault()
    {
        var waterMaterial = MaterialKeywordConstants.WaterMaterial;
        return new SerializedWaterMaterial
        {
            WaterColor = SerializedColor.FromDvec3((dvec3)(Cad.Materials.ExplicitColor)waterMaterial.WaterColor),
            WaveHeight = waterMaterial.WaveHeight,
            WaveScale = waterMaterial.WaveScale,
            CausticsIntensity = waterMaterial.CausticsIntensity,
            OverrideWindSettings = false,
            WindIntensity = MaterialConstants.WindSettingsFallback.Intensity,
            WindDirectionAngle = MaterialConstants.WindSettingsFallback.DirectionAngle
        };
    }
}
