// Stand-in for the analysis engine's report writer (part of the outside engine, not on this
// machine): it reports the engine stand-in's last computed analysis, the overview, the model's
// months (sums of the rooms' months; the year's peaks are the highest month's) and every room's
// months with its type's assumptions. Without a computed analysis it refuses.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eltador.BuildingPerformance;

namespace Eltador.BuildingPerformance.StandIn;

public sealed class BuildingPerformanceReportGenerator(BuildingPerformanceEngine engine) : IBuildingPerformanceReportGenerator
{
    public Task<SummaryReport> ReportSummaryAsync(IProgress<double> progress, CancellationToken cancellationToken)
    {
        var report = Report(progress, cancellationToken);
        var months = report.Model.Monthly;
        var total = months.Sum(m => m.TotalEnergy);
        return Task.FromResult(new SummaryReport(report.Overview, new ModelPeriodReport(
            report.Overview.FloorArea > 0 ? total / report.Overview.FloorArea : null, total,
            months.Max(m => m.HeatingEnergyPeak), months.Max(m => m.CoolingEnergyPeak), months.Sum(m => m.HeatingEnergy),
            months.Sum(m => m.CoolingEnergy), months.Sum(m => m.DomesticHotWaterEnergy), months.Sum(m => m.LightingEnergy),
            months.Sum(m => m.EquipmentEnergy), months.Sum(m => m.CarbonEmission))));
    }

    public Task<DetailedReport> ReportDetailedAsync(IProgress<double> progress, CancellationToken cancellationToken) =>
        Task.FromResult(Report(progress, cancellationToken));

    private DetailedReport Report(IProgress<double> progress, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var simulation = engine.LastSimulation ?? throw new InvalidOperationException("There is no analysis to report.");
        var settings = simulation.Settings;
        var rooms = simulation.Rooms;
        var area = rooms.Sum(r => r.Room.FloorArea);
        var overview = new ReportOverview(DateTime.UtcNow, settings.BuildingType, settings.BuildYear, settings.RenovationYear, area,
            rooms.Sum(r => r.Room.Volume), simulation.Result.Buildings.Length, rooms.Length, rooms.Sum(r => r.GlazingArea), rooms.Sum(r => r.WallArea));
        var monthly = Enumerable.Range(0, 12).Select(m =>
        {
            double Sum(Func<RoomMonth, double> value) => rooms.Sum(r => value(r.Months[m]));
            var total = Sum(r => r.HeatingEnergy + r.CoolingEnergy + r.HotWaterEnergy + r.LightingEnergy + r.EquipmentEnergy);
            return new ModelPeriodReport(area > 0 ? total / area : null, total, Sum(r => r.HeatingPeak), Sum(r => r.CoolingPeak),
                Sum(r => r.HeatingEnergy), Sum(r => r.CoolingEnergy), Sum(r => r.HotWaterEnergy), Sum(r => r.LightingEnergy),
                Sum(r => r.EquipmentEnergy), BuildingPerformanceEngine.CarbonPerKilowattHour * total);
        }).ToArray();
        progress.Report(0.5);
        var roomReports = rooms.Select(r =>
        {
            var p = r.Profile;
            var assumptions = new RoomAssumptions(p.Name, p.Heating, 0, p.Name, p.Cooling, 0, p.HotWater, p.Name, p.Lighting, p.Name,
                p.Occupancy, 75, 0, p.Name, p.Equipment, 0, p.Name, 0.5, "Always");
            return new RoomReport(r.Room.Id, r.Room.BuildingIndex.ToString(), r.Room.FloorLevel, r.Room.RoomType, r.Room.FloorArea, assumptions,
                [.. r.Months.Select(m => new RoomMonthlyReport(m.HeatingPeak, m.CoolingPeak, m.HeatingEnergy, m.CoolingEnergy,
                    m.SolarGains / r.Room.FloorArea, m.InternalGains / r.Room.FloorArea, m.Comfort))]);
        }).ToArray();
        progress.Report(1);
        return new DetailedReport(overview,
            new DetailedModelReport(new ModelAssumptions(simulation.Zone, [$"Envelope of {settings.RenovationYear ?? settings.BuildYear}"],
                simulation.GlazingU, simulation.WallU, simulation.RoofU), [.. monthly]),
            [.. roomReports]);
    }
}
