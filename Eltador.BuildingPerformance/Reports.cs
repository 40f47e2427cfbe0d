using System;
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;

namespace Eltador.BuildingPerformance;

/// <summary>Writes the reports of the last analysis; progress goes from 0 to 1.</summary>
public interface IBuildingPerformanceReportGenerator
{
    Task<SummaryReport> ReportSummaryAsync(IProgress<double> progress, CancellationToken cancellationToken);

    Task<DetailedReport> ReportDetailedAsync(IProgress<double> progress, CancellationToken cancellationToken);
}

/// <summary>The project's figures at the time of the report (areas in m², volume in m³).</summary>
public sealed record ReportOverview(
    DateTime TimestampUtc,
    BuildingType? BuildingType,
    int YearOfConstruction,
    int? YearOfLastRenovation,
    double FloorArea,
    double Volume,
    int BuildingCount,
    int RoomCount,
    double ExternalGlazingArea,
    double ExternalWallArea);

/// <summary>What the analysis assumed for the whole model (U-values in W/m²·K).</summary>
public sealed record ModelAssumptions(
    ClimateZone? ClimateZone,
    ImmutableArray<string> BuildingPerformanceStandards,
    double GlazingUValue,
    double ExternalWallsUValue,
    double RoofingUValue);

/// <summary>What the analysis assumed for one room, by its type.</summary>
public sealed record RoomAssumptions(
    string HeatingOperationProfile,
    double HeatingSetpoint,
    double HeatingPlantRadiantFraction,
    string CoolingOperationProfile,
    double CoolingSetpoint,
    double CoolingPlantRadiantFraction,
    double DomesticHotWaterConsumption,
    string DomesticHotWaterConsumptionPattern,
    double LightingSensibleGain,
    string LightingVariationProfile,
    double OccupancyDensity,
    double OccupancySensibleGain,
    double OccupancyLatentGain,
    string OccupancyVariationProfile,
    double EquipmentSensibleGain,
    double EquipmentLatentGain,
    string EquipmentVariationProfile,
    double InfiltrationMaxFlow,
    string InfiltrationVariationProfile);

/// <summary>One room's values in one month (energies in kWh, peaks in kW, gains in kWh/m²).</summary>
public sealed record RoomMonthlyReport(
    double HeatingEnergyPeak,
    double CoolingEnergyPeak,
    double HeatingEnergy,
    double CoolingEnergy,
    double SolarGains,
    double InternalGains,
    ThermalComfort? Comfort);

public sealed record RoomReport(
    string RoomId,
    string BuildingId,
    int FloorLevel,
    RoomType? RoomType,
    double FloorArea,
    RoomAssumptions Assumptions,
    ImmutableArray<RoomMonthlyReport> Monthly);

/// <summary>The model's values in one month, or over the year.</summary>
public sealed record ModelPeriodReport(
    double? EnergyUseIntensity,
    double TotalEnergy,
    double HeatingEnergyPeak,
    double CoolingEnergyPeak,
    double HeatingEnergy,
    double CoolingEnergy,
    double DomesticHotWaterEnergy,
    double LightingEnergy,
    double EquipmentEnergy,
    double CarbonEmission);

public sealed record DetailedModelReport(ModelAssumptions Assumptions, ImmutableArray<ModelPeriodReport> Monthly);

/// <summary>The XLSX report: overview, the model by month and every room by month.</summary>
public sealed record DetailedReport(ReportOverview Overview, DetailedModelReport Model, ImmutableArray<RoomReport> Rooms);

/// <summary>The PDF report: overview and the model's yearly values.</summary>
public sealed record SummaryReport(ReportOverview Overview, ModelPeriodReport Model);
