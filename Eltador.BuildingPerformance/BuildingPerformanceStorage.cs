using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Eltador.BuildingPerformance;

/// <summary>
/// The building-performance data of each open document, kept for as long as the document object
/// lives. Data stored without a document (no active document) is kept in one shared slot.
/// </summary>
public sealed class BuildingPerformanceStorage : IBuildingPerformanceStorage
{
    public IBuildingPerformanceDataStore BuildingPerformanceData { get; } = new DataStore();

    private sealed class DataStore : IBuildingPerformanceDataStore
    {
        private readonly ConditionalWeakTable<object, BuildingPerformanceData> _byDocument = new();
        private readonly object _gate = new();
        private BuildingPerformanceData? _withoutDocument;

        public bool TryGetStoredData(object? source, [NotNullWhen(true)] out BuildingPerformanceData? data)
        {
            lock (_gate)
            {
                if (source is null)
                {
                    data = _withoutDocument;
                    return data is not null;
                }

                return _byDocument.TryGetValue(source, out data);
            }
        }

        public void Store(object? source, BuildingPerformanceData data)
        {
            lock (_gate)
            {
                if (source is null)
                {
                    _withoutDocument = data;
                }
                else
                {
                    _byDocument.AddOrUpdate(source, data);
                }
            }
        }
    }
}
