// Stand-in for the map data of the site-context import (outside): each place is laid out as a
// street grid around its centre, so the data of any area is computed, not stored.
using Eltador.SiteContext;
using Eltador.SiteContext.MapData;

namespace Eltador.GeoServices.StandIn;

internal static class SiteGrid
{
    /// <summary>Streets run every Block metres east-west and north-south through the place's centre.</summary>
    public const double Block = 90;

    private const double MetresPerDegree = 111_320;

    public static GeoLocation ToGeoLocation(GeoLocation centre, SitePoint offset) => new(
        centre.Latitude + (decimal)(offset.Y / MetresPerDegree),
        centre.Longitude + (decimal)(offset.X / (MetresPerDegree * Math.Cos((double)centre.Latitude * Math.PI / 180))));

    public static SitePoint ToLocal(GeoLocation centre, GeoLocation location) => new(
        ((double)location.Longitude - (double)centre.Longitude) * MetresPerDegree * Math.Cos((double)centre.Latitude * Math.PI / 180),
        ((double)location.Latitude - (double)centre.Latitude) * MetresPerDegree);

    /// <summary>Road i: even ones run east-west at y = (i/2 - 1) blocks, odd ones north-south at x = ((i-1)/2 - 1) blocks.</summary>
    public static SitePoint RoadMidpoint(int road) => road % 2 == 0
        ? new SitePoint(0, (road / 2 - 1) * Block)
        : new SitePoint(((road - 1) / 2 - 1) * Block, 0);

    public static SitePoint LandmarkPosition(int landmark) => new((landmark * 2 - 1) * Block / 2, Block / 2);

    /// <summary>The name of the east-west (or north-south) street at grid line n.</summary>
    public static string RoadName(Place place, int line, bool eastWest)
    {
        var index = (((line + 1) % 3 + 3) % 3) * 2 + (eastWest ? 0 : 1);
        var cycle = (int)Math.Floor((line + 1) / 3.0);
        return cycle == 0 ? place.Roads[index] : $"{place.Roads[index]} {(cycle > 0 ? cycle + 1 : -cycle)}";
    }

    /// <summary>
    /// A stable number from 0 to 1 for a grid cell, so the same area gets the same buildings in every run (the
    /// city's name is hashed here, as .NET's string hashes change from run to run).
    /// </summary>
    public static double Noise(Place place, long x, long y, int salt)
    {
        var hash = (ulong)(x * 73856093L ^ y * 19349663L ^ salt * 83492791L ^ place.City.Aggregate(17L, (h, c) => h * 31 + c));
        hash ^= hash >> 33;
        hash *= 0xff51afd7ed558ccdUL;
        hash ^= hash >> 33;
        return (hash % 10_000) / 10_000.0;
    }
}
