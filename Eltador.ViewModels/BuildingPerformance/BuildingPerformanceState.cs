namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>What the building-performance mode remembers while the program runs: the analysis version
/// and which one-time hints were shown.</summary>
public class BuildingPerformanceState : ObservableObject
{
    private int _versions;
    private bool _isVisualizationEnabled;

    /// <summary>Counts the analyses finished; it changes with each new result.</summary>
    public int Versions { get => _versions; set => SetProperty(ref _versions, value); }

    public bool IsFirstRoomDetection { get; set; } = true;

    public bool IsFirstAnalysis { get; set; } = true;

    public bool RoomTypeChangedNotificationShown { get; set; }

    public bool IsVisualizationEnabled { get => _isVisualizationEnabled; set => SetProperty(ref _isVisualizationEnabled, value); }

    /// <summary>The model changed after the last analysis, so its result no longer fits.</summary>
    public event EventHandler? ProjectGeometryOrMaterialsChanged;

    public void RaiseProjectGeometryOrMaterialsChanged() => ProjectGeometryOrMaterialsChanged?.Invoke(this, EventArgs.Empty);
}
