// Stand-in for the building-performance analysis engine (an outside, Windows-only native library
// that detects the model's rooms and simulates their energy and comfort over a year). It is not
// on this machine: each request is recorded and reported as failed, as the views show an engine
// error. A result handed to Complete (tests) is published like the engine's own.
using System;
using System.Collections.Generic;
using Eltador.BuildingPerformance;

namespace Eltador.BuildingPerformance.StandIn;

public sealed class BuildingPerformanceEngine : IBuildingPerformanceEngine
{
    private readonly List<BuildingPerformanceSettings> _requests = new();

    public event EventHandler? AnalysisStarted;
    public event EventHandler<BuildingPerformanceRoomDetectionEventArgs>? RoomsDetected;
    public event EventHandler<BuildingPerformanceAnalysisCompletedEventArgs>? AnalysisCompleted;
    public event EventHandler<BuildingPerformanceAnalysisErrorEventArgs>? AnalysisError;
    public event EventHandler? AnalysisCanceled;

    public BuildingPerformanceRoomDetection? LastRoomDetection { get; private set; }

    public BuildingPerformanceAnalysisResult? LastResult { get; private set; }

    public bool IsAnalysisInProgress { get; private set; }

    /// <summary>The settings of every analysis asked for, in order.</summary>
    public IReadOnlyList<BuildingPerformanceSettings> Requests
    {
        get { lock (_requests) return _requests.ToArray(); }
    }

    public void StartAnalysis(BuildingPerformanceSettings settings)
    {
        lock (_requests) _requests.Add(settings);
        IsAnalysisInProgress = true;
        AnalysisStarted?.Invoke(this, EventArgs.Empty);
        IsAnalysisInProgress = false;
        AnalysisError?.Invoke(this, new BuildingPerformanceAnalysisErrorEventArgs(
            new PlatformNotSupportedException("The building-performance analysis engine is not installed on this machine.")));
    }

    public void CancelAnalysis()
    {
        if (IsAnalysisInProgress)
        {
            IsAnalysisInProgress = false;
            AnalysisCanceled?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>Publishes a room detection and its analysis as the engine would after a run.</summary>
    public void Complete(BuildingPerformanceRoomDetection detection, BuildingPerformanceAnalysisResult result)
    {
        LastRoomDetection = detection;
        RoomsDetected?.Invoke(this, new BuildingPerformanceRoomDetectionEventArgs(detection));
        LastResult = result;
        AnalysisCompleted?.Invoke(this, new BuildingPerformanceAnalysisCompletedEventArgs(result));
    }
}
