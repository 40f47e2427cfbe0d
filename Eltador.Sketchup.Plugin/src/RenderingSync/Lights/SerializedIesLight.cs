/*
 * Persisted IES light carrying the profile's file name and raw bytes, both passed unchanged into
 * an ExportedIesLight.
 */
using Eltador.Cad.ExportedWorld;
using System;

namespace Eltador.Sketchup.Plugin.RenderingSync.Lights
{
    [Serializable]
    [System.Xml.Serialization.XmlType("SketchupIesLight")]
    public class SerializedIesLight : SerializedLight
    {
        /// <summary>
        /// No default is set, so both properties stay null until assigned or read from XML, and the
        /// exported light receives them as they are.
        /// </summary>
        public string OriginalIesFile { get; set; }
        public byte[] IesData { get; set; }

        public override ExportedLight ConvertToExportedLight(string persistentId)
        {
            return new ExportedIesLight()
            {
                Name = ExportedLightHelper.GetDefaultName(ExportedLightHelper.ExportedLightType.Ies, persistentId),
                IsApproximationOfCadLight = false,
                Intensity = Luminosity,
                IesFile = OriginalIesFile,
                IesFileContent = IesData
            };
        }
    }
}
