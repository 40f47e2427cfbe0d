using Eltador.BuildingPerformance;

namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>A detected room in the room lists: its type, its analysis values and whether it is selected.</summary>
public class RoomViewModel : ObservableObject
{
    /// <summary>A room passes when it is comfortable for at least this share of the year.</summary>
    public const double ComfortThreshold = 0.8;

    private AnalyzedRoom? _analyzedRoom;
    private RoomType? _type;
    private bool _isSelected;
    private bool _isLastVisible;

    public RoomViewModel(DetectedRoom room, FloorViewModel floor)
    {
        Room = room;
        Floor = floor;
        _type = room.RoomType;
    }

    public DetectedRoom Room { get; }

    public FloorViewModel Floor { get; }

    public string Name => Room.Name;

    public AnalyzedRoom? AnalyzedRoom
    {
        get => _analyzedRoom;
        set
        {
            if (SetProperty(ref _analyzedRoom, value))
            {
                RaisePropertyChanged(nameof(RoomStatus));
            }
        }
    }

    /// <summary>The room type the user assigned (the detection's guess at first).</summary>
    public RoomType? Type
    {
        get => _type;
        set
        {
            if (SetProperty(ref _type, value))
            {
                RaisePropertyChanged(nameof(RoomType));
                TypeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public RoomType? RoomType => Type;

    public RoomStatus? RoomStatus => AnalyzedRoom?.AnnualComfort is { } comfort
        ? comfort.Comfortable >= ComfortThreshold ? BuildingPerformance.RoomStatus.Passed : BuildingPerformance.RoomStatus.Failed
        : null;

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (SetProperty(ref _isSelected, value))
            {
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public bool IsLastVisible { get => _isLastVisible; set => SetProperty(ref _isLastVisible, value); }

    public event EventHandler? TypeChanged;

    public event EventHandler? SelectionChanged;
}
