/*
 * Tracks the building and floor picked for the section tool from the handler's shared building
 * list. With fewer than two buildings the pick is implied and cannot be chosen. A new detection
 * clears the pick and re-raises the building properties. Picking a different building drops a
 * floor that belongs to another building.
 */
namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>The section tool: the building and floor picked to cut the model at.</summary>
public class SectionToolWindowViewModel : ObservableObject
{
    private readonly RoomDetectionHandler _roomDetectionHandler;
    private BuildingViewModel? _selectedBuilding;
    private FloorViewModel? _selectedFloor;

    public SectionToolWindowViewModel(RoomDetectionHandler roomDetectionHandler)
    {
        _roomDetectionHandler = roomDetectionHandler;
        roomDetectionHandler.Buildings.CollectionChanged += (_, _) =>
        {
            ClearSelection();
            RaisePropertyChanged(nameof(CanSelectBuilding));
            RaisePropertyChanged(nameof(SelectedBuilding));
        };
    }

    public IReadOnlyList<BuildingViewModel> Buildings => _roomDetectionHandler.Buildings;

    /// <summary>There is more than one building to pick from; with one it is picked already.</summary>
    public bool CanSelectBuilding => _roomDetectionHandler.Buildings.Count > 1;

    public BuildingViewModel? SelectedBuilding
    {
        // With fewer than two buildings the stored field is ignored: one building returns that
        // building, and none returns null.
        get => CanSelectBuilding ? _selectedBuilding : _roomDetectionHandler.Buildings.FirstOrDefault();
        set
        {
            // The floor is cleared only when the stored building really changed and the floor
            // belongs to a different building. Setting the same building again leaves the floor as
            // it is.
            if (SetProperty(ref _selectedBuilding, value) && SelectedFloor?.Building != value)
            {
                SelectedFloor = null;
            }
        }
    }

    public FloorViewModel? SelectedFloor { get => _selectedFloor; set => SetProperty(ref _selectedFloor, value); }

    public void ClearSelection()
    {
        SelectedFloor = null;
        SelectedBuilding = null;
    }
}
