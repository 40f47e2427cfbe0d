using System.Collections.Immutable;
using Eltador.SiteContext;

namespace Eltador.BuildingPerformance;

/// <summary>The project settings an analysis runs with: where, what kind of building, how old, and
/// the room types the user assigned (room id to type).</summary>
public sealed record BuildingPerformanceSettings(
    GeoLocationAddress Location,
    BuildingType BuildingType,
    int BuildYear,
    int? RenovationYear,
    ImmutableDictionary<string, RoomType> RoomTypes)
{
    public BuildingPerformanceSettings(GeoLocationAddress location, BuildingType buildingType, int buildYear, int? renovationYear)
        : this(location, buildingType, buildYear, renovationYear, ImmutableDictionary<string, RoomType>.Empty)
    {
    }
}
