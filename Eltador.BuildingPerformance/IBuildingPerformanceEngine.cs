using System;

namespace Eltador.BuildingPerformance;

/// <summary>The building-performance analysis engine: it detects the rooms of the model and
/// computes their energy and comfort values.</summary>
public interface IBuildingPerformanceEngine
{
    event EventHandler? AnalysisStarted;
    event EventHandler<BuildingPerformanceRoomDetectionEventArgs>? RoomsDetected;
    event EventHandler<BuildingPerformanceAnalysisCompletedEventArgs>? AnalysisCompleted;
    event EventHandler<BuildingPerformanceAnalysisErrorEventArgs>? AnalysisError;
    event EventHandler? AnalysisCanceled;

    BuildingPerformanceRoomDetection? LastRoomDetection { get; }

    BuildingPerformanceAnalysisResult? LastResult { get; }

    bool IsAnalysisInProgress { get; }

    /// <summary>Detects the rooms, then analyses them with the settings; the events report the way.</summary>
    void StartAnalysis(BuildingPerformanceSettings settings);

    void CancelAnalysis();
}

public class BuildingPerformanceRoomDetectionEventArgs(BuildingPerformanceRoomDetection result) : EventArgs
{
    public BuildingPerformanceRoomDetection Result { get; } = result;
}

public class BuildingPerformanceAnalysisCompletedEventArgs(BuildingPerformanceAnalysisResult result) : EventArgs
{
    public BuildingPerformanceAnalysisResult Result { get; } = result;
}

public class BuildingPerformanceAnalysisErrorEventArgs(Exception exception) : EventArgs
{
    public Exception Exception { get; } = exception;
}
