using Eltador.Collections;
using Eltador.ViewModels.BuildingPerformance;
using System.Collections.ObjectModel;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.BuildingPerformance;

// The backing fields and the room sources of the report panel.
public partial class RoomComfortReportPanel
{
    /// <summary>A room counts as comfortable when it is comfortable for at least this share of the year.</summary>
    private const double ComfortThreshold = RoomViewModel.ComfortThreshold;

    private YearlyOverview? _yearly;
    private double? _lowestComfortHours;
    private ObservableCollection<BarChartItem>? _barChartYAxis;
    private bool _isMissingThermalComfort;

    public RoomDetectionHandler RoomHandler { get; }

    public FilteredObservableCollectionView<BuildingViewModel> Buildings { get; }

    public FilteredObservableCollectionView<RoomViewModel> Rooms { get; }
}
