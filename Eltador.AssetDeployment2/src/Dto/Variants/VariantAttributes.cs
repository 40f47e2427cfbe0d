/*
 * Bit flags for variant attributes that Json.NET writes as member names rather than numbers, so
 * values can be combined with bitwise OR.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Eltador.AssetDeployment2.Dto.Variants
{
    /// <summary>
    /// Variant for Attributes (CusMat, CusLight)
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [Flags]
    public enum VariantAttributes
    {
        None = 0,
        CustomizableMaterial = 1 << 0,
        /// <summary>
        /// Both flags together give 1 | 2 = 3.
        /// </summary>
        CustomizableLight = 1 << 1
    }
}
