namespace Eltador.SiteContext.MapData;

/// <summary>The map data of an area around a place: buildings, streets, landmarks and the terrain.</summary>
public interface ISiteDataService
{
    /// <summary>
    /// Coordinates of the answer are metres east (x) and north (y) of the area's centre. Terrain is
    /// null when it was not asked for or the service has no elevation data for the place.
    /// </summary>
    Task<SiteData> GetSiteDataAsync(SiteArea area, bool includeTerrain, IProgress<int>? progress, CancellationToken cancellationToken);
}

/// <summary>A square area on the earth: its centre, its edge in metres and its turn from north in degrees.</summary>
public sealed record SiteArea(GeoLocation Center, double Size, double Rotation);

public sealed record SiteData(
    IReadOnlyList<SiteBuilding> Buildings,
    IReadOnlyList<SiteStreet> Streets,
    IReadOnlyList<SiteLandmark> Landmarks,
    SiteTerrain? Terrain);

public readonly record struct SitePoint(double X, double Y);

public sealed record SiteBuilding(string Id, string? Name, string? Street, IReadOnlyList<SitePoint> Footprint, double Height);

public sealed record SiteStreet(string Id, string Name, IReadOnlyList<SitePoint> Path);

public sealed record SiteLandmark(string Id, string Name, SitePoint Position, IReadOnlyList<SitePoint> Footprint, double Height);

/// <summary>Heights in metres on a square grid over the area, row by row from south-west.</summary>
public sealed record SiteTerrain(int Resolution, double Spacing, IReadOnlyList<double> Heights);
