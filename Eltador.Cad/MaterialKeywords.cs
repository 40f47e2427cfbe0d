/*
 * Material families recognised from words in a material's name (English, case-insensitive, whole
 * words or word starts, so "Metal_Brushed" is a metal and "Carpeting" a carpet).
 */
using System.Text.RegularExpressions;
using Eltador.Cad.Materials;

namespace Eltador.Materials.Keywords;

/// <summary>
/// GetMaterialFamily returns None when no word of any family matches or when the name is null.
/// </summary>
public enum MaterialKeywordFamily
{
    None,
    Carpet,
    Ceramic,
    Clearcoat,
    Cloth,
    Emission,
    Foliage,
    FrostedGlass,
    Glass,
    Glazing,
    Grass,
    Marble,
    Metal,
    Mirror,
    Plastic,
    Polished,
    Water,
}

/// <summary>
/// Matched by enum name, so Ocean looks for a word starting with "ocean" in any case.
/// </summary>
public enum MaterialKeyword
{
    Long,
    Short,
    Tall,
    Wild,
    Ocean,
    River,
}

public static class MaterialKeywords
{
    // Tried in this order; "frosted glass" comes before "glass".
    private static readonly (MaterialKeywordFamily Family, string[] Words)[] Families =
    [
        (MaterialKeywordFamily.FrostedGlass, ["frosted", "satin glass"]),
        (MaterialKeywordFamily.Glazing, ["glazing", "window"]),
        (MaterialKeywordFamily.Glass, ["glass"]),
        (MaterialKeywordFamily.Water, ["water", "ocean", "river", "pool", "lake"]),
        (MaterialKeywordFamily.Grass, ["grass", "lawn"]),
        (MaterialKeywordFamily.Carpet, ["carpet", "rug"]),
        (MaterialKeywordFamily.Foliage, ["foliage", "leaf", "leaves"]),
        (MaterialKeywordFamily.Emission, ["emission", "emissive", "light", "lamp"]),
        (MaterialKeywordFamily.Mirror, ["mirror"]),
        (MaterialKeywordFamily.Metal, ["metal", "steel", "aluminium", "aluminum", "iron", "copper", "brass", "chrome"]),
        (MaterialKeywordFamily.Clearcoat, ["clearcoat", "car paint", "lacquer"]),
        (MaterialKeywordFamily.Ceramic, ["ceramic", "tile", "porcelain"]),
        (MaterialKeywordFamily.Marble, ["marble"]),
        (MaterialKeywordFamily.Plastic, ["plastic"]),
        (MaterialKeywordFamily.Polished, ["polished"]),
        (MaterialKeywordFamily.Cloth, ["cloth", "fabric", "textile", "leather"]),
    ];

    /// <summary>
    /// Walks Families in their listed order and returns the first family with any matching word, so
    /// a name that fits several families gets the earliest one. "Window Glass" hits Glazing through
    /// "window" before Glass is tried, and "Steel Lamp" gives Emission because Emission comes
    /// before Metal.
    /// </summary>
    public static MaterialKeywordFamily GetMaterialFamily(string? materialName)
    {
        foreach (var (family, words) in Families)
        {
            if (words.Any(word => ContainsWord(materialName, word)))
            {
                return family;
            }
        }
        return MaterialKeywordFamily.None;
    }

    /// <summary>
    /// Uses the same word-start test as the family lookup, so "Tall_Grass" matches Tall and a null
    /// name never matches.
    /// </summary>
    public static bool Matches(string? materialName, MaterialKeyword keyword) => ContainsWord(materialName, keyword.ToString());

    /// <summary>
    /// The word must start the text or follow a non-letter, and digits, spaces, underscores and
    /// punctuation all count as non-letters; anything may follow the word. So "Carpeting" contains
    /// carpet, but "Underwater" does not contain water because a letter comes before it. The word
    /// is escaped, so the space in "car paint" is matched literally.
    /// </summary>
    private static bool ContainsWord(string? text, string word) =>
        text != null && Regex.IsMatch(text, $@"(^|[^\p{{L}}]){Regex.Escape(word)}", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
}

/// <summary>
/// Each property builds a new record on every read, so no two callers share an instance; Short,
/// Tall and Wild share their names with MaterialKeyword values.
/// </summary>
public static class GrassSettingsKeywordsDefaults
{
    public static GrassSettings DefaultSettings => new() { Height = 0.08, HeightVariation = 0.3 };
    public static GrassSettings ShortGrassSettings => new() { Height = 0.03, HeightVariation = 0.2 };
    public static GrassSettings TallGrassSettings => new() { Height = 0.3, HeightVariation = 0.4 };
    public static GrassSettings WildGrassSettings => new() { Height = 0.15, HeightVariation = 0.8 };
}

public static class CarpetSettingsKeywordsDefaults
{
    public static CarpetSettings DefaultCarpetSettings => new() { Height = 0.005, HeightVariation = 0.2 };
    public static CarpetSettings LongCarpetSettings => new() { Height = 0.02, HeightVariation = 0.4 };
}
