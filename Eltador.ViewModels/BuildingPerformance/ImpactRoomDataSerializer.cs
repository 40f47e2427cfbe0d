using System.Text.Json;

namespace Eltador.BuildingPerformance;

/// <summary>
/// Writes the room data of the latest building-performance analysis to a JSON file (a developer
/// export, registered on Windows only). Nothing can be written before an analysis has run.
/// </summary>
public class ImpactRoomDataSerializer
{
    /// <summary>The room data of the latest analysis, set when one finishes.</summary>
    public object? LatestAnalysis { get; set; }

    public bool CanSerialize => LatestAnalysis is not null;

    public async Task SaveLatestAnalysisAsync(string filePath)
    {
        await using var stream = File.Create(filePath);
        await JsonSerializer.SerializeAsync(stream, LatestAnalysis, LatestAnalysis!.GetType(), new JsonSerializerOptions { WriteIndented = true });
    }
}
