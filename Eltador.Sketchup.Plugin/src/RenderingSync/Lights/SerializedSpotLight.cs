/*
 * Persisted spot light with a beam angle in radians, defaulting to 60 degrees; the angle is copied
 * unchanged into an ExportedSpotLight, with luminosity as its intensity.
 */
using Eltador.Cad.ExportedWorld;
using System;

namespace Eltador.Sketchup.Plugin.RenderingSync.Lights
{
    [Serializable]
    [System.Xml.Serialization.XmlType("SketchupSpotLight")]
    public class SerializedSpotLight : SerializedLight
    {
        public double BeamAngle { get; set; }

        public SerializedSpotLight()
        {
            // Stored in radians, so the XML holds about 1.047 for this default rather than 60.
            BeamAngle = Calculator.DegreeToRadian(60.0);
        }

        public override ExportedLight ConvertToExportedLight(string persistentId)
        {
            return new ExportedSpotLight()
            {
                Name = ExportedLightHelper.GetDefaultName(ExportedLightHelper.ExportedLightType.Spot, persistentId),
                IsApproximationOfCadLight = false,
                Intensity = Luminosity,
                BeamAngle = BeamAngle
            };
        }
    }
}
