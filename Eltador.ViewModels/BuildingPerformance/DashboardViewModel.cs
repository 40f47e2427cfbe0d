using System.Collections.ObjectModel;
using Eltador.BuildingPerformance;

namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>One end use of energy on the dashboard: its yearly kWh and share of the total.</summary>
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
            EnergyEndUse.Add(new EnergyEndUseItem(name, value, total > 0 ? 100 * value / total : 0));
        }

        foreach (var name in new[] { nameof(HasResult), nameof(EnergyUseIntensity), nameof(TotalEnergy), nameof(HeatingPeakLoad), nameof(CoolingPeakLoad), nameof(AnnualHeating), nameof(AnnualCooling) })
        {
            RaisePropertyChanged(name);
        }
    }
}
