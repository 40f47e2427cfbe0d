/*
 * Check boxes and combo-box entries for filtering and typing rooms. Each check box matches a room
 * when the room's status or type equals the box's own value. Checking a box raises a change
 * notice, so a listener can re-run its filter; a combo-box entry pairs a room type with a
 * visibility flag.
 */
using Eltador.BuildingPerformance;

namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>A check box of the room filter.</summary>
public abstract class RoomFilterCheckboxItem : ObservableObject
{
    private bool _isChecked;

    public bool IsChecked { get => _isChecked; set => SetProperty(ref _isChecked, value); }

    public abstract bool Matches(RoomViewModel room);
}

public class RoomStatusCheckboxItem(RoomStatus roomStatus) : RoomFilterCheckboxItem
{
    public RoomStatus RoomStatus { get; } = roomStatus;

    /// <summary>
    /// A room without analysis values has a null status, so it matches no status box.
    /// </summary>
    public override bool Matches(RoomViewModel room) => room.RoomStatus == RoomStatus;
}

public class RoomTypeCheckboxItem(RoomType roomType) : RoomFilterCheckboxItem
{
    public RoomType RoomType { get; } = roomType;

    public override bool Matches(RoomViewModel room) => room.Type == RoomType;
}

/// <summary>A room type offered in the room type combo box.</summary>
public class RoomTypeComboboxItem : ObservableObject
{
    private bool _isVisible = true;

    public RoomType RoomType { get; init; }

    public bool IsVisible { get => _isVisible; set => SetProperty(ref _isVisible, value); }
}
