/*
 * Holds the choices of the report export dialog. The report type starts at Summary, and the unit
 * system is picked from a fixed list with a metric and an imperial entry, each with a localized
 * name. Setting either choice raises a change notice.
 */
namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>A unit system as the export dialog lists it.</summary>
public record UnitSystemViewModel(UnitSystem Value, string DisplayName);

/// <summary>The report export dialog: which report and in which units.</summary>
public class ReportExportDialogViewModel : ObservableObject
{
    private ReportType _reportType = ReportType.Summary;
    private UnitSystemViewModel _selectedUnitSystem;

    public ReportExportDialogViewModel()
    {
        UnitSystems =
        [
            new UnitSystemViewModel(UnitSystem.Metric, Localization.BuildingPerformance.ReportExport_Dialog_Metric),
            new UnitSystemViewModel(UnitSystem.Imperial, Localization.BuildingPerformance.ReportExport_Dialog_Imperial),
        ];
        // The metric entry is preselected, so the selection is set before the user picks one.
        _selectedUnitSystem = UnitSystems[0];
    }

    public IReadOnlyList<UnitSystemViewModel> UnitSystems { get; }

    public ReportType ReportType { get => _reportType; set => SetProperty(ref _reportType, value); }

    public UnitSystemViewModel SelectedUnitSystem { get => _selectedUnitSystem; set => SetProperty(ref _selectedUnitSystem, value); }
}
