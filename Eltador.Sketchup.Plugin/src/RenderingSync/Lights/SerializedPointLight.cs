/*
 * Persisted point light with a light-source radius, exported as an ExportedPointLight with
 * luminosity as its intensity.
 */
using Eltador.Cad.ExportedWorld;
using System;

namespace Eltador.Sketchup.Plugin.RenderingSync.Lights
{
    [Serializable]
    [System.Xml.Serialization.XmlType("SketchupPointLight")]
    public class SerializedPointLight : SerializedLight
    {
        /// <summary>
        /// The radius is zero by default.
        /// </summary>
        private const double DefaultLightSourceRadius = 0.0;

        public double LightSourceRadius { get; set; }

        public SerializedPointLight()
        {
            LightSourceRadius = DefaultLightSourceRadius;
        }

        /// <summary>
        /// Unlike the disk, linear and rectangular lights, the radius is handed over without any
        /// inch-to-meter conversion.
        /// </summary>
        public override ExportedLight ConvertToExportedLight(string persistentId)
        {
            return new ExportedPointLight()
            {
                Name = ExportedLightHelper.GetDefaultName(ExportedLightHelper.ExportedLightType.Point, persistentId),
                IsApproximationOfCadLight = false,
                Intensity = Luminosity,
                LightSourceRadius = LightSourceRadius
            };
        }
    }
}
