using System.Diagnostics.CodeAnalysis;
using Eltador.SiteContext;

namespace Eltador.BuildingPerformance;

/// <summary>The building-performance data stored with each CAD document.</summary>
public interface IBuildingPerformanceStorage
{
    IBuildingPerformanceDataStore BuildingPerformanceData { get; }
}

/// <summary>Stored data by document (the source object the renderer's active-document observer names).</summary>
public interface IBuildingPerformanceDataStore
{
    bool TryGetStoredData(object? source, [NotNullWhen(true)] out BuildingPerformanceData? data);

    void Store(object? source, BuildingPerformanceData data);
}

/// <summary>What is stored for one document: the project settings.</summary>
public sealed record BuildingPerformanceData(GeoLocationAddress Location, BuildingType BuildingType, int BuildYear, int? RenovationYear);
