#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace CyreLor {

  /// <summary>
  /// An enumeration of material keywords.
  /// </summary>
  public enum MaterialKeywords {
    /// <summary>
    /// Zero is also what an unset keyword field reads as, so a message that carries no keyword
    /// arrives as MaterialKeywordNone.
    /// </summary>
    [pbr::OriginalName("MATERIAL_KEYWORD_NONE")] MaterialKeywordNone = 0,
    [pbr::OriginalName("MATERIAL_KEYWORD_ACRYL")] MaterialKeywordAcryl = 1,
    [pbr::OriginalName("MATERIAL_KEYWORD_ALUMINIUM")] MaterialKeywordAluminium = 2,
    /// <summary>
    /// Aluminium and Aluminum are distinct values, 2 and 3, so code that matches on aluminium has
    /// to test both numbers to catch either one.
    /// </summary>
    [pbr::OriginalName("MATERIAL_KEYWORD_ALUMINUM")] MaterialKeywordAluminum = 3,
    [pbr::OriginalName("MATERIAL_KEYWORD_CARPAINT")] MaterialKeywordCarpaint = 4,
    [pbr::OriginalName("MATERIAL_KEYWORD_CLEARCOAT")] MaterialKeywordClearcoat = 5,
    [pbr::OriginalName("MATERIAL_KEYWORD_CERAMIC")] MaterialKeywordCeramic = 6,
    [pbr::OriginalName("MATERIAL_KEYWORD_CHROME")] MaterialKeywordChrome = 7,
    [pbr::OriginalName("MATERIAL_KEYWORD_CLOTH")] MaterialKeywordCloth = 8,
    [pbr::OriginalName("MATERIAL_KEYWORD_COPPER")] MaterialKeywordCopper = 9,
    [pbr::OriginalName("MATERIAL_KEYWORD_EMISSIVE")] MaterialKeywordEmissive = 10,
    [pbr::OriginalName("MATERIAL_KEYWORD_FABRIC")] MaterialKeywordFabric = 11,
    [pbr::OriginalName("MATERIAL_KEYWORD_FOLIAGE")] MaterialKeywordFoliage = 12,
    [pbr::OriginalName("MATERIAL_KEYWORD_FROSTED")] MaterialKeywordFrosted = 13,
    [pbr::OriginalName("MATERIAL_KEYWORD_GLASS")] MaterialKeywordGlass = 14,
    [pbr::OriginalName("MATERIAL_KEYWORD_GLAZING")] MaterialKeywordGlazing = 15,
    [pbr::OriginalName("MATERIAL_KEYWORD_GRASS")] MaterialKeywordGrass = 16,
    [pbr::OriginalName("MATERIAL_KEYWORD_LEAF")] MaterialKeywordLeaf = 17,
    [pbr::OriginalName("MATERIAL_KEYWORD_LONG_CARPET")] MaterialKeywordLongCarpet = 18,
    [pbr::OriginalName("MATERIAL_KEYWORD_MARBLE")] MaterialKeywordMarble = 19,
    [pbr::OriginalName("MATERIAL_KEYWORD_METAL")] MaterialKeywordMetal = 20,
    [pbr::OriginalName("MATERIAL_KEYWORD_MIRROR")] MaterialKeywordMirror = 21,
    [pbr::OriginalName("MATERIAL_KEYWORD_OCEAN")] MaterialKeywordOcean = 22,
    [pbr::OriginalName("MATERIAL_KEYWORD_POLISHED")] MaterialKeywordPolished = 23,
    [pbr::OriginalName("MATERIAL_KEYWORD_PLASTIC")] MaterialKeywordPlastic = 24,
    [pbr::OriginalName("MATERIAL_KEYWORD_RIVER")] MaterialKeywordRiver = 25,
    /// <summary>
    /// Members 26 to 29 are named in C# as shown here, while JSON and reflection use the full names
    /// in their OriginalName attributes; search by the attribute text to find them from the wire
    /// side.
    /// </summary>
    [pbr::OriginalName("MATERIAL_KEYWORD_SHORT_CARPET")] HortCarpet = 26,
    [pbr::OriginalName("MATERIAL_KEYWORD_SHORT_GRASS")] HortGrass = 27,
    [pbr::OriginalName("MATERIAL_KEYWORD_SOLID_GLASS")] OlidGlass = 28,
    [pbr::OriginalName("MATERIAL_KEYWORD_STEEL")] Teel = 29,
    [pbr::OriginalName("MATERIAL_KEYWORD_TALL_GRASS")] MaterialKeywordTallGrass = 30,
    [pbr::OriginalName("MATERIAL_KEYWORD_VEGETATION")] MaterialKeywordVegetation = 31,
    [pbr::OriginalName("MATERIAL_KEYWORD_WATER")] MaterialKeywordWater = 32,
    /// <summary>
    /// Keyword numbers run from 0 to 33 with no gaps; a new keyword needs a number above 33, since
    /// shifting an existing number would make the viewer read every later keyword as a different
    /// one.
    /// </summary>
    [pbr::OriginalName("MATERIAL_KEYWORD_WILD_GRASS")] MaterialKeywordWildGrass = 33,
  }

  /// <summary>
  /// An enumeration of material keyword families.
  /// </summary>
  public enum MaterialKeywordFamilies {
    /// <summary>
    /// Families run from 0 to 16 with no gaps; zero serves both as no family and as the value of an
    /// unset field.
    /// </summary>
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_NONE")] MaterialKeywordFamilyNone = 0,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_CARPET")] MaterialKeywordFamilyCarpet = 1,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_CERAMIC")] MaterialKeywordFamilyCeramic = 2,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_CLEARCOAT")] MaterialKeywordFamilyClearcoat = 3,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_CLOTH")] MaterialKeywordFamilyCloth = 4,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_EMISSIVE")] MaterialKeywordFamilyEmissive = 5,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_FOLIAGE")] MaterialKeywordFamilyFoliage = 6,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_FROSTED")] MaterialKeywordFamilyFrosted = 7,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_GLASS")] MaterialKeywordFamilyGlass = 8,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_GLAZING")] MaterialKeywordFamilyGlazing = 9,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_GRASS")] MaterialKeywordFamilyGrass = 10,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_MARBLE")] MaterialKeywordFamilyMarble = 11,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_METAL")] MaterialKeywordFamilyMetal = 12,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_MIRROR")] MaterialKeywordFamilyMirror = 13,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_PLASTIC")] MaterialKeywordFamilyPlastic = 14,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_POLISHED")] MaterialKeywordFamilyPolished = 15,
    [pbr::OriginalName("MATERIAL_KEYWORD_FAMILY_WATER")] MaterialKeywordFamilyWater = 16,
  }

  /// <summary>
  /// An enumeration of texture slot sources.
  /// </summary>
  public enum TextureSlotSource {
    /// <summary>
    /// Standard texture slot source
    /// </summary>
    [pbr::OriginalName("TEXTURE_SLOT_SOURCE_DEFAULT")] Default = 0,
    /// <summary>
    /// Values 1 and 2 name multi-channel sources, and zero, documented above, is what an unset slot
    /// source reads as.
    /// </summary>
    [pbr::OriginalName("TEXTURE_SLOT_SOURCE_FROM_RGB")] FromRgb = 1,
    [pbr::OriginalName("TEXTURE_SLOT_SOURCE_FROM_RGBA")] FromRgba = 2,
    /// <summary>
    /// Values 3 to 6 follow R, G, B, A order, so the single-channel member for channel index i,
    /// counting R as 0, is FromR + i; for i = 2 that gives 5, FromB.
    /// </summary>
    [pbr::OriginalName("TEXTURE_SLOT_SOURCE_FROM_R")] FromR = 3,
    [pbr::OriginalName("TEXTURE_SLOT_SOURCE_FROM_G")] FromG = 4,
    [pbr::OriginalName("TEXTURE_SLOT_SOURCE_FROM_B")] FromB = 5,
    [pbr::OriginalName("TEXTURE_SLOT_SOURCE_FROM_A")] FromA = 6,
  }
}

#endregion Designer generated code
