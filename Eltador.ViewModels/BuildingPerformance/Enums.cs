namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>The value the rooms are coloured by in the renderer. The dashboard's, the comfort panel's and
/// the report's names stand for the same values.</summary>
public enum RoomEnergyType
{
    HeatingEnergy,
    CoolingEnergy,
    HeatingPeak,
    CoolingPeak,
    SolarGains,
    InternalGains,
    AnnualComfort,
    HottestDayComfort,
    ColdestDayComfort,
    ConstantTemperatureC,
    ConstantTemperatureH,
    ConstantTemperatureCh,

    HeatingPeakLoad = HeatingPeak,
    CoolingPeakLoad = CoolingPeak,
    AnnualHeating = HeatingEnergy,
    AnnualCooling = CoolingEnergy,
    Current = AnnualComfort,
    ThermalComfortIndex = AnnualComfort,
    WinterManual = ColdestDayComfort,
    ThermalTransmittance = ColdestDayComfort,
    SummerManual = HottestDayComfort,
    WindTransmittance = HottestDayComfort,
}

/// <summary>Whether a room is comfortable often enough.</summary>
public enum RoomStatus
{
    Passed,
    Failed,
}

/// <summary>Whether the shown analysis fits the model: none yet, outdated, or current.</summary>
public enum AnalysisResultState
{
    NotAvailable,
    Invalid,
    Valid,
}

public enum ReportType
{
    Summary,
    Detailed,
    Detail = Detailed,
}

public enum UnitSystem
{
    Metric,
    Imperial,
}
