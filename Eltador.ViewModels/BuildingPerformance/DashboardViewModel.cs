using System.Collections.ObjectModel;
using Eltador.BuildingPerformance;

namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>One end use of energy on the dashboard: its yearly kWh and share of the total (0..1).</summary>
public record EnergyEndUseItem(string Name, double Value, double Percentage);

/// <summary>The energy dashboard: the last analysis' end uses, intensity, peak loads and yearly heating
/// and cooling, and the room colouring toggles.</summary>
public class DashboardViewModel : ObservableObject
{
    private AnalyzedModel? _model;

    public DashboardViewModel(IBuildingPerformanceEngine engine, IBuildingPerformanceRoomVisualizator visualizator)
    {
        Visualizator = visualizator;
        engine.AnalysisCompleted += (_, e) => Update(e.Result.Model);
        if (engine.LastResult is { } result)
        {
            Update(result.Model);
        }
    }

    public IBuildingPerformanceRoomVisualizator Visualizator { get; }

    public string EnergyEndUseMetricUnits => "kWh";

    /// <summary>kWh to kBtu.</summary>
    public double EnergyEndUseImperialConversionFactor => 3.412142;

    public bool HasResult => _model != null;

    public ObservableCollection<EnergyEndUseItem> EnergyEndUse { get; } = new();

    public double? EnergyUseIntensity => _model?.EnergyUseIntensity;

    /// <summary>The intensity the dial is full at, in kWh/m² a year.</summary>
    public const double EnergyUseIntensityDialMaximum = 300;

    /// <summary>The dial's sweep: the intensity's share of the dial's maximum over its 270 degrees.</summary>
    public double EnergyUseIntensityDialSweep => 270 * Math.Clamp((EnergyUseIntensity ?? 0) / EnergyUseIntensityDialMaximum, 0, 1);

    /// <summary>The dial's colour class: Low below a third of the maximum, Mid below two thirds, else High.</summary>
    public string? EnergyUseIntensityLevel => EnergyUseIntensity switch
    {
        null => null,
        < EnergyUseIntensityDialMaximum / 3 => "Low",
        < 2 * EnergyUseIntensityDialMaximum / 3 => "Mid",
        _ => "High",
    };

    public double? TotalEnergy => _model?.TotalEnergy;

    public double? HeatingPeakLoad => _model?.HeatingEnergyPeak;

    public double? CoolingPeakLoad => _model?.CoolingEnergyPeak;

    public double? AnnualHeating => _model?.HeatingEnergy;

    public double? AnnualCooling => _model?.CoolingEnergy;

    private void Update(AnalyzedModel model)
    {
        _model = model;
        var total = model.TotalEnergy;
        EnergyEndUse.Clear();
        foreach (var (name, value) in new[]
                 {
                     (Localization.BuildingPerformance.Dashboard_EnergyEndUse_Heating, model.HeatingEnergy),
                     (Localization.BuildingPerformance.Dashboard_EnergyEndUse_Cooling, model.CoolingEnergy),
                     (Localization.BuildingPerformance.Dashboard_EnergyEndUse_HotWater, model.DomesticHotWaterEnergy),
                     (Localization.BuildingPerformance.Dashboard_EnergyEndUse_Lighting, model.LightingEnergy),
                     (Localization.BuildingPerformance.Dashboard_EnergyEndUse_Equipment, model.EquipmentEnergy),
                 })
        {
            EnergyEndUse.Add(new EnergyEndUseItem(name, value, total > 0 ? value / total : 0));
        }

        foreach (var name in new[] { nameof(HasResult), nameof(EnergyUseIntensity), nameof(EnergyUseIntensityDialSweep), nameof(EnergyUseIntensityLevel), nameof(TotalEnergy), nameof(HeatingPeakLoad), nameof(CoolingPeakLoad), nameof(AnnualHeating), nameof(AnnualCooling) })
        {
            RaisePropertyChanged(name);
        }
    }
}
