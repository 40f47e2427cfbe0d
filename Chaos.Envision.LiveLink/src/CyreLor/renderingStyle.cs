/*
 * Lists the rendering styles a viewer can be asked to apply, carried as the numbers 0 to 3 in
 * messages.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CyreLor {

  /// <summary>
  /// An enumeration of rendering styles.
  /// RENDERING_STYLE_NONE: No rendering style.
  /// RENDERING_STYLE_WHITE: White rendering style.
  /// RENDERING_STYLE_POLYSTYROL: Polystyrol rendering style.
  /// RENDERING_STYLE_LIGHT_VIEW: Light view rendering style.
  /// </summary>
  public enum RenderingStyle {
    /// <summary>
    /// None at zero is both the explicit no-style choice and what an unset style field reads as, so
    /// a message that leaves the style out arrives as None.
    /// </summary>
    [pbr::OriginalName("RENDERING_STYLE_NONE")] None = 0,
    [pbr::OriginalName("RENDERING_STYLE_WHITE")] White = 1,
    [pbr::OriginalName("RENDERING_STYLE_POLYSTYROL")] Polystyrol = 2,
    /// <summary>
    /// LightView takes 3; a new style needs a fresh number so that existing values keep their
    /// meaning on both ends.
    /// </summary>
    [pbr::OriginalName("RENDERING_STYLE_LIGHT_VIEW")] LightView = 3,
  }
}

#endregion Designer generated code
