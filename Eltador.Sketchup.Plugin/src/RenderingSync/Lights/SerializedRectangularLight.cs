/*
 * Persisted rectangular light that keeps width and length in inches, each defaulting to 0.2
 * meters, and converts them to meters for an ExportedRectangularLight.
 */
using Eltador.Cad.ExportedWorld;
using Eltador.UnitConversion;
using System;

namespace Eltador.Sketchup.Plugin.RenderingSync.Lights
{
    [Serializable]
    [System.Xml.Serialization.XmlType("SketchupRectangularLight")]
    public class SerializedRectangularLight : SerializedLight
    {
        public double Width { get; set; }
        public double Length { get; set; }

        public SerializedRectangularLight()
        {
            Width = LengthUnitConverter.MeterToInch(0.2);
            Length = LengthUnitConverter.MeterToInch(0.2);
        }

        /// <summary>
        /// Both sides go through InchToMeter, and luminosity becomes intensity unchanged.
        /// </summary>
        public override ExportedLight ConvertToExportedLight(string persistentId)
        {
            return new ExportedRectangularLight()
            {
                Name = ExportedLightHelper.GetDefaultName(ExportedLightHelper.ExportedLightType.Rectangular, persistentId),
                IsApproximationOfCadLight = false,
                Intensity = Luminosity,
                Width = LengthUnitConverter.InchToMeter(Width),
                Length = LengthUnitConverter.InchToMeter(Length)
            };
        }
    }
}
