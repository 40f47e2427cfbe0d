/*
 * A named tour that lists its indexed account panoramas and its marker mode under one GUID.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Eltador.Panorama.Dto
{
    public class PanoramaTour
    {
        public ICollection<TourPanorama> TourPanoramas { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Writes and reads the mode by name, such as "TwoMarker", instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public TourMode TourMode { get; set; }
        public Guid PanoramaTourGuid { get; set; }
    }
}
