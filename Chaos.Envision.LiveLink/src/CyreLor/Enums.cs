/*
 * Declares the enums that the scene-model protobuf messages use for light kinds, horizon sources,
 * asset load outcomes and bump map kinds.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CyreLor {

  #region Enums
  public enum LightType {
    /// <summary>
    /// Each OriginalName attribute keeps the value's protobuf name, which Google.Protobuf uses for
    /// JSON and reflection.
    /// </summary>
    [pbr::OriginalName("LIGHT_TYPE_POINT")] Point = 0,
    [pbr::OriginalName("LIGHT_TYPE_SPOT")] Spot = 1,
    [pbr::OriginalName("LIGHT_TYPE_IES")] Ies = 2,
    [pbr::OriginalName("LIGHT_TYPE_LINEAR")] Linear = 3,
    [pbr::OriginalName("LIGHT_TYPE_RECTANGULAR")] Rectangular = 4,
    [pbr::OriginalName("LIGHT_TYPE_DISC")] Disc = 5,
  }

  public enum HorizonSource {
    /// <summary>
    /// Zero is what an unset proto3 enum field reads as, so a message without a horizon source
    /// reports None.
    /// </summary>
    [pbr::OriginalName("HORIZON_SOURCE_NONE")] None = 0,
    [pbr::OriginalName("HORIZON_SOURCE_TEXTURE")] Texture = 1,
    [pbr::OriginalName("HORIZON_SOURCE_SKYBOX")] Skybox = 2,
  }

  public enum LoadResult {
    /// <summary>
    /// Because Success is zero, a LoadResult that was never set reads as success.
    /// </summary>
    [pbr::OriginalName("LOAD_RESULT_SUCCESS")] Success = 0,
    [pbr::OriginalName("LOAD_RESULT_ASSET_BLACK_LISTED")] AssetBlackListed = 1,
    [pbr::OriginalName("LOAD_RESULT_ASSET_NOT_FOUND")] AssetNotFound = 2,
    [pbr::OriginalName("LOAD_RESULT_ASSET_LOAD_ERROR")] AssetLoadError = 3,
    [pbr::OriginalName("LOAD_RESULT_UNEXPECTED_ERROR")] UnexpectedError = 4,
  }

  /// <summary>Bump map types</summary>
  public enum BumpMapType {
    [pbr::OriginalName("BUMP_MAP_TYPE_UNDEFINED")] Undefined = 0,
    [pbr::OriginalName("BUMP_MAP_TYPE_BUMP")] Bump = 1,
    [pbr::OriginalName("BUMP_MAP_TYPE_NORMAL")] Normal = 2,
    [pbr::OriginalName("BUMP_MAP_TYPE_DISPLACEMENT")] Displacement = 3,
  }
  #endregion

}

#endregion Designer generated code
