/*
 * Names the sky background image layouts the viewer accepts, sent in messages by number.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CyreLor {

  /// <summary>
  /// An enumeration of skybox types.
  /// </summary>
  public enum SkyboxType {
    /// <summary>
    /// A spherical skybox.
    /// </summary>
    [pbr::OriginalName("SKYBOX_TYPE_SPHERICAL")] Spherical = 0,
    /// <summary>
    /// Spherical at zero is the layout an unset field reads as; the two cubic cross layouts take 1
    /// and 2, and new layouts need fresh numbers.
    /// </summary>
    [pbr::OriginalName("SKYBOX_TYPE_CUBIC_CROSS_VERTICAL")] CubicCrossVertical = 1,
    [pbr::OriginalName("SKYBOX_TYPE_CUBIC_CROSS_HORIZONTAL")] CubicCrossHorizontal = 2,
  }
}

#endregion Designer generated code
