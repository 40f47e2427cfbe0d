/*
 * Water settings stored with a material: wave shape, transparency, cloudiness and noise,
 * reflection, foam, and an optional list of individual waves. GetDefault copies the shared water
 * defaults into this shape. It is used when a WATER material was read without water parameters.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Materials;

[Serializable]
public class SerializedWaterMaterial
{
    /// <summary>
    /// GetDefault casts wave profiles to this enum by number, so 0, 1 and 2 take the meaning of the
    /// source enum's values at those numbers.
    /// </summary>
    [Serializable]
    public enum SerializedWaveProfile
    {
        GERSTNER = 0,
        SINE = 1,
        TROCHOID = 2
    }

    /// <summary>
    /// Every field is written as an XML attribute of the wave's element rather than as a child
    /// element.
    /// </summary>
    [Serializable]
    public struct WaterWave
    {
        [XmlAttribute]
        public SerializedWaveProfile Profile;

        [XmlAttribute]
        public float Height;

        [XmlAttribute]
        public float Wavelength;

        [XmlAttribute]
        public float Velocity;

        [XmlAttribute]
        public float Steepness;

        [XmlAttribute]
        public float Rotation;

        [XmlAttribute]
        public float OriginX;

        [XmlAttribute]
        public float OriginY;
    }

    public double WaveScale { get; set; }
    public double WaveDepth { get; set; }
    public bool WaveAttemuation { get; set; }
    public double Shoreline { get; set; }

    public double Transparency { get; set; }
    public double ShallowColorFactor { get; set; }
    public double IndexOfRefraction { get; set; }

    public double Cloudiness { get; set; }
    public double Noisiness { get; set; }
    public double NoisinessAmplitude { get; set; }
    public double NoisinessFrequency { get; set; }

    public double Reflection { get; set; }
    public double Highlights { get; set; }

    public double FoamStreaks { get; set; }
    public double FoamJets { get; set; }
    public double FoamMaxHeight { get; set; }

    /// <summary>
    /// The upgrade of data older than version 3 sets this to true; GetDefault sets it only when
    /// default wind settings exist.
    /// </summary>
    public bool OverrideWindSettings { get; set; }
    public SerializedWaveProfile Profile { get; set; }
    /// <summary>
    /// Each wave carries its own Profile in addition to the material-wide Profile above.
    /// </summary>
    public WaterWave[] Waves { get; set; } = null!;

    public static SerializedWaterMaterial GetDefault()
    {
        // Most values are copied one to one; WaveAttemuation comes from WaveDecayWithDepth.
        var defaults = Eltador.Materials.Keywords.WaterSettingsKeywordsDefaults.DefaultSettings;

        // Without default wind settings the result has OverrideWindSettings false, profile
        // GERSTNER and no waves. With them, each wave's double values are narrowed to float and
        // its Origin vector is split into OriginX and OriginY, e.g. origin (1.5, -2) gives OriginX
        // 1.5 and OriginY -2.
        return new SerializedWaterMaterial
               {
                   WaveScale = defaults.WaveScale,
                   WaveDepth = defaults.WaveDepth,
                   WaveAttemuation = defaults.WaveDecayWithDepth,
                   Shoreline = defaults.Shoreline,

                   Transparency = defaults.Transparency,
                   ShallowColorFactor = defaults.ShallowColorFactor,
                   IndexOfRefraction = defaults.IndexOfRefraction,

                   Cloudiness = defaults.Cloudiness,
                   Noisiness = defaults.Noisiness,
                   NoisinessAmplitude = defaults.NoisinessAmplitude,
                   NoisinessFrequency = defaults.NoisinessFrequency,

                   Reflection = defaults.Reflection,
                   Highlights = defaults.Highlights,

                   FoamStreaks = defaults.FoamStreaks,
                   FoamJets = defaults.FoamJets,
                   FoamMaxHeight = defaults.FoamMaxHeight,

                   OverrideWindSettings = defaults.WindSettings is not null,
                   Profile = defaults.WindSettings is not null ? (SerializedWaveProfile)defaults.WindSettings.WaveProfile : SerializedWaveProfile.GERSTNER,
                   Waves = defaults.WindSettings is not null ? [.. defaults.WindSettings.Waves.Select(w => new WaterWave
                                                                                    {
                                                                                        Profile = (SerializedWaveProfile)w.Profile,
                                                                                        Height = (float)w.Height,
                                                                                        Wavelength = (float)w.Wavelength,
                                                                                        Velocity = (float)w.Velocity,
                                                                                        Steepness = (float)w.Steepness,
                                                                                        Rotation = (float)w.Rotation,
                                                                                        OriginX = (float)w.Origin.x,
                                                                                        OriginY = (float)w.Origin.y
                                                                                    })] : []
               };
    }
}
