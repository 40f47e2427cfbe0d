using Eltador.SiteContext.MapData;

namespace Eltador.SiteContext;

/// <summary>One imported element of the site context, as the panel lists it.</summary>
public abstract record SiteContextItem(string Id, string DisplayName);

public sealed record BuildingItem(SiteBuilding Building)
    : SiteContextItem(Building.Id, Building.Name ?? Building.Street ?? Building.Id);

public sealed record StreetItem(SiteStreet Street) : SiteContextItem(Street.Id, Street.Name);

public sealed record LandmarkItem(SiteLandmark Landmark) : SiteContextItem(Landmark.Id, Landmark.Name);

public sealed record TerrainItem(SiteTerrain Terrain, string Name) : SiteContextItem("terrain", Name);

/// <summary>How a drag moves the site context in edit mode: along the ground, or up and down (Ctrl held).</summary>
public enum GroupTranslationDirection
{
    Horizontal,
    Vertical,
}
