/*
 * Defines the material categories exchanged with the viewer as a protobuf enum. Each member's
 * number is what travels in binary messages, and its OriginalName attribute gives the name used by
 * protobuf reflection and JSON formatting.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CyreLor {

  /// <summary>
  /// An enumeration of material types.
  /// MATERIAL_TYPE_DEFAULT: A standard material.
  /// MATERIAL_TYPE_GRASS: A material representing grass.
  /// MATERIAL_TYPE_WATER: A material representing water.
  /// MATERIAL_TYPE_FOLIAGE: A material representing foliage.
  /// MATERIAL_TYPE_CLEAR_COAT: A material with a clear coat.
  /// MATERIAL_TYPE_GLASS: A material representing glass.
  /// </summary>
  public enum MaterialType {
    /// <summary>
    /// Standard material
    /// </summary>
    [pbr::OriginalName("MATERIAL_TYPE_DEFAULT")] Default = 0,
    /// <summary>
    /// Grass starts the nonzero values; Default at zero is what a message reads back when the field
    /// was never set.
    /// </summary>
    [pbr::OriginalName("MATERIAL_TYPE_GRASS")] Grass = 1,
    [pbr::OriginalName("MATERIAL_TYPE_WATER")] Water = 2,
    [pbr::OriginalName("MATERIAL_TYPE_FOLIAGE")] Foliage = 3,
    [pbr::OriginalName("MATERIAL_TYPE_CLEAR_COAT")] ClearCoat = 4,
    [pbr::OriginalName("MATERIAL_TYPE_GLASS")] Glass = 5,
  }
}

#endregion Designer generated code
