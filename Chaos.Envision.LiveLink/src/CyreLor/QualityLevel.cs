/*
 * Defines the ordered render quality levels sent to the viewer by number, from Draft at 0 to Ultra
 * at 7.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CyreLor {

  /// <summary>
  /// An enumeration of quality levels.
  /// </summary>
  public enum QualityLevel {
    /// <summary>
    /// Numbers rise with the level, so a test such as level &gt;= QualityLevel.High selects High,
    /// HighPlus and Ultra; Draft at zero is also what an unset field reads as.
    /// </summary>
    [pbr::OriginalName("QUALITY_LEVEL_DRAFT")] Draft = 0,
    [pbr::OriginalName("QUALITY_LEVEL_LOW")] Low = 1,
    [pbr::OriginalName("QUALITY_LEVEL_LOW_PLUS")] LowPlus = 2,
    [pbr::OriginalName("QUALITY_LEVEL_MEDIUM")] Medium = 3,
    [pbr::OriginalName("QUALITY_LEVEL_MEDIUM_PLUS")] MediumPlus = 4,
    [pbr::OriginalName("QUALITY_LEVEL_HIGH")] High = 5,
    [pbr::OriginalName("QUALITY_LEVEL_HIGH_PLUS")] HighPlus = 6,
    [pbr::OriginalName("QUALITY_LEVEL_ULTRA")] Ultra = 7,
  }
}

#endregion Designer generated code
