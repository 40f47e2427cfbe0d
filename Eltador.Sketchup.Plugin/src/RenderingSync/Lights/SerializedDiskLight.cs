/*
 * Persisted disk light that keeps its radius in inches and converts it to meters when it becomes
 * an ExportedDiskLight for the renderer.
 */
using Eltador.Cad.ExportedWorld;
using Eltador.UnitConversion;
using System;

namespace Eltador.Sketchup.Plugin.RenderingSync.Lights
{
    [Serializable]
    [System.Xml.Serialization.XmlType("SketchupDiskLight")]
    public class SerializedDiskLight : SerializedLight
    {
        public double LightSourceRadius { get; set; }

        public SerializedDiskLight()
        {
            // The default radius is 0.3 meters, stored in inch units like the other lengths in
            // these serialized lights.
            LightSourceRadius = LengthUnitConverter.MeterToInch(0.3);
        }

        public override ExportedLight ConvertToExportedLight(string persistentId)
        {
            // Luminosity passes through unchanged as Intensity; only the radius needs unit
            // conversion.
            return new ExportedDiskLight()
            {
                Name = ExportedLightHelper.GetDefaultName(ExportedLightHelper.ExportedLightType.Disk, persistentId),
                IsApproximationOfCadLight = false,
                Intensity = Luminosity,
                LightSourceRadius = LengthUnitConverter.InchToMeter(LightSourceRadius)
            };
        }
    }
}
