/*
 * Wraps one detected building for the views. It gives a display name that falls back to a numbered
 * label, the floor view models that the creator fills in, and the analysed values, which are set
 * after each analysis and raise a change notice.
 */
using System.Collections.ObjectModel;
using Eltador.BuildingPerformance;

namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>A detected building with its floors and, after an analysis, its values.</summary>
public class BuildingViewModel(DetectedBuilding building) : ObservableObject
{
    private AnalyzedBuilding? _analyzedBuilding;

    public DetectedBuilding Building { get; } = building;

    public int Index => Building.Index;

    /// <summary>
    /// Building.Index is zero-based, so the building at index 0 gets the number 1 in the formatted
    /// fallback name.
    /// </summary>
    public string DisplayName => string.IsNullOrEmpty(Building.Name)
        ? string.Format(Localization.BuildingPerformance.ThermalComfort_BuildingName, Building.Index + 1)
        : Building.Name;

    public ObservableCollection<FloorViewModel> Floors { get; } = new();

    public AnalyzedBuilding? AnalyzedBuilding { get => _analyzedBuilding; set => SetProperty(ref _analyzedBuilding, value); }

    public override string ToString() => DisplayName;
}
