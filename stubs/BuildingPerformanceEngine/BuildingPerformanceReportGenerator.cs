// Stand-in for the analysis engine's report writer (part of the outside engine, not on this
// machine): the summary and detailed reports are the engine's own monthly simulation figures,
// which only the engine has. Each request is counted and refused, as the views show an export
// error; the export is offered only after an analysis, which the engine stand-in never completes.
using System;
using System.Threading;
using System.Threading.Tasks;
using Eltador.BuildingPerformance;

namespace Eltador.BuildingPerformance.StandIn;

public sealed class BuildingPerformanceReportGenerator : IBuildingPerformanceReportGenerator
{
    private int _requestCount;

    /// <summary>How many reports were asked for.</summary>
    public int RequestCount => _requestCount;

    public Task<SummaryReport> ReportSummaryAsync(IProgress<double> progress, CancellationToken cancellationToken) =>
        Refuse<SummaryReport>(cancellationToken);

    public Task<DetailedReport> ReportDetailedAsync(IProgress<double> progress, CancellationToken cancellationToken) =>
        Refuse<DetailedReport>(cancellationToken);

    private Task<T> Refuse<T>(CancellationToken cancellationToken)
    {
        Interlocked.Increment(ref _requestCount);
        cancellationToken.ThrowIfCancellationRequested();
        return Task.FromException<T>(new PlatformNotSupportedException("The building-performance analysis engine is not installed on this machine."));
    }
}
