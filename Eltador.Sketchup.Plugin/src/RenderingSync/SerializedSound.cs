/*
 * Holds XML-serializable sound settings under the root element "SketchupSound" and converts them
 * to the exporter's ExportedSound.
 */
using System;
using System.Xml.Serialization;
using Eltador.Cad.ExportedWorld;

namespace Eltador.Sketchup.Plugin.RenderingSync;

[XmlRoot("SketchupSound")]
[Serializable]
public class SerializedSound
{
    public double Volume { get; set; }

    public double DistanceAtFullVolume { get; set; }

    public double DistanceAtZeroVolume { get; set; }

    public string SoundFile { get; set; }

    public virtual SerializedSound CreateShallowCopy()
    {
        // MemberwiseClone copies all four values; the shared SoundFile string is immutable, so the
        // copy can be changed independently.
        return (SerializedSound)MemberwiseClone();
    }

    public ExportedSound ConvertToExportedSound()
    {
        // Values are copied one to one, with no range checks or unit conversion.
        return new ExportedSound
        {
            Volume = Volume,
            DistanceAtFullVolume = DistanceAtFullVolume,
            DistanceAtZeroVolume = DistanceAtZeroVolume,
            SoundFile = SoundFile
        };
    }
}
