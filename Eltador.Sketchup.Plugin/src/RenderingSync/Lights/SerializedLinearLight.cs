/*
 * Persisted linear light whose length is stored in inches, defaulting to 0.3 meters, and converted
 * to meters when exported as an ExportedLinearLight.
 */
using Eltador.Cad.ExportedWorld;
using Eltador.UnitConversion;
using System;

namespace Eltador.Sketchup.Plugin.RenderingSync.Lights
{
    [Serializable]
    [System.Xml.Serialization.XmlType("SketchupLinearLight")]
    public class SerializedLinearLight : SerializedLight
    {
        public double Length { get; set; }

        public SerializedLinearLight()
        {
            Length = LengthUnitConverter.MeterToInch(0.3);
        }

        public override ExportedLight ConvertToExportedLight(string persistentId)
        {
            // Intensity is the luminosity unchanged; only the length goes through InchToMeter.
            return new ExportedLinearLight()
            {
                Name = ExportedLightHelper.GetDefaultName(ExportedLightHelper.ExportedLightType.Linear, persistentId),
                IsApproximationOfCadLight = false,
                Intensity = Luminosity,
                Length = LengthUnitConverter.InchToMeter(Length)
            };
        }
    }
}
