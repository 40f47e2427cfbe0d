using System.Collections.Immutable;
using GlmSharp;

namespace Eltador.BuildingPerformance;

/// <summary>Shares of the hours a room is comfortable, too cold and too hot (each 0..1).</summary>
public readonly record struct ThermalComfort(double Comfortable, double TooCold, double TooHot);

/// <summary>A room's closed mesh in its own coordinates: vertex positions and triangle indices.</summary>
public sealed record RoomMesh(ImmutableArray<vec3> Vertices, ImmutableArray<uint> Indices);

/// <summary>Places a room mesh in the model: a translation and a 3x3 rotation-scale (column-major).</summary>
public sealed record RoomTransformation(ImmutableArray<float> Translation, ImmutableArray<float> RotationScale);

/// <summary>A room's geometry as the detection found it.</summary>
public sealed record RoomGeometry(RoomMesh Mesh, RoomTransformation Transform);

/// <summary>A room the detection found in the model.</summary>
public sealed record DetectedRoom(string Id, string Name, int BuildingIndex, int FloorLevel, double FloorArea, double Volume, RoomType? RoomType, RoomGeometry Geometry);

/// <summary>A floor of a detected building.</summary>
public sealed record DetectedFloor(int Level, double Elevation);

/// <summary>A building the detection found, with its floors.</summary>
public sealed record DetectedBuilding(int Index, string Name, ImmutableArray<DetectedFloor> Floors);

/// <summary>The rooms and buildings of one room detection.</summary>
public readonly record struct BuildingPerformanceRoomDetection(ImmutableArray<DetectedBuilding> Buildings, ImmutableArray<DetectedRoom> Rooms);

/// <summary>The analysis values of one room, in the order of the detected rooms. Energies in kWh/m²
/// a year, peaks in W/m².</summary>
public sealed record AnalyzedRoom(
    string RoomId,
    double HeatingEnergy,
    double CoolingEnergy,
    double HeatingPeak,
    double CoolingPeak,
    double SolarGains,
    double InternalGains,
    ThermalComfort? AnnualComfort,
    ThermalComfort? HottestDayComfort,
    ThermalComfort? ColdestDayComfort,
    ImmutableArray<ThermalComfort> MonthlyComfort);

/// <summary>The analysis values of one building: per month, the number of its rooms comfortable
/// for at least the comfort threshold.</summary>
public sealed record AnalyzedBuilding(int Index, ImmutableArray<int> MonthlyComfortableRoomCount);

/// <summary>The whole model's yearly energy values (kWh) and peaks (kW).</summary>
public sealed record AnalyzedModel(
    double FloorArea,
    double HeatingEnergy,
    double CoolingEnergy,
    double DomesticHotWaterEnergy,
    double LightingEnergy,
    double EquipmentEnergy,
    double HeatingEnergyPeak,
    double CoolingEnergyPeak,
    double CarbonEmission)
{
    public double TotalEnergy => HeatingEnergy + CoolingEnergy + DomesticHotWaterEnergy + LightingEnergy + EquipmentEnergy;

    /// <summary>kWh per m² and year; null without floor area.</summary>
    public double? EnergyUseIntensity => FloorArea > 0 ? TotalEnergy / FloorArea : null;
}

/// <summary>One analysis: the rooms (in the detection's order), the buildings and the model.</summary>
public readonly record struct BuildingPerformanceAnalysisResult(ImmutableArray<AnalyzedRoom> Rooms, ImmutableArray<AnalyzedBuilding> Buildings, AnalyzedModel Model);
