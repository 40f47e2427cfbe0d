/*
 * Base persisted light that holds luminosity, makes shallow copies and converts to a plain
 * ExportedLight; subclasses override the conversion to add their shape parameters.
 */
using Eltador.Cad.ExportedWorld;
using System;

namespace Eltador.Sketchup.Plugin.RenderingSync.Lights
{
    [Serializable]
    [System.Xml.Serialization.XmlType("SketchupLight")]
    public class SerializedLight
    {
        public double Luminosity { get; set; }

        public SerializedLight()
        {
            Luminosity = 1000.0; // Default value.
        }

        public virtual SerializedLight CreateShallowCopy()
        {
            // MemberwiseClone keeps the runtime subtype and all its fields, but reference members
            // such as a byte array stay shared with the original.
            return (SerializedLight)MemberwiseClone();
        }

        public virtual ExportedLight ConvertToExportedLight(string persistentId)
        {
            return new ExportedLight()
            {
                Name = ExportedLightHelper.GetDefaultName(ExportedLightHelper.ExportedLightType.Light, persistentId),
                IsApproximationOfCadLight = false,
                Intensity = Luminosity
            };
        }
    }
}
