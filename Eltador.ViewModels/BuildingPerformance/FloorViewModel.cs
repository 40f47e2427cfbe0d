/*
 * Groups the rooms of one floor and keeps the floor's totals live. Every room added to the floor
 * gets two handlers: one re-raises the area, the pass/fail counts and the pass/fail flag on any
 * property change of the room, and the other re-raises the selection flag when the room's
 * selection changes. The totals are not stored; each read computes them from the current room
 * list.
 */
using System.Collections.ObjectModel;
using Eltador.BuildingPerformance;

namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>A floor of a building with its rooms; the room grids group by it.</summary>
public class FloorViewModel : ObservableObject
{
    public FloorViewModel(DetectedFloor floor, BuildingViewModel building)
    {
        Floor = floor;
        Building = building;
        Rooms.CollectionChanged += (_, e) =>
        {
            // On a Reset, such as one from Rooms.Clear, NewItems is null, so the empty fallback
            // skips the loop and only the totals are refreshed.
            foreach (var room in e.NewItems?.OfType<RoomViewModel>() ?? [])
            {
                room.PropertyChanged += (_, _) => Refresh();
                room.SelectionChanged += (_, _) => RaisePropertyChanged(nameof(HasSelection));
            }
            Refresh();
        };
    }

    public DetectedFloor Floor { get; }

    public BuildingViewModel Building { get; }

    public ObservableCollection<RoomViewModel> Rooms { get; } = new();

    public string Name => string.Format(Localization.BuildingPerformance.ThermalComfort_FloorName, Floor.Level);

    /// <summary>
    /// Joins the building's display name and this floor's formatted name with a middle dot, so
    /// floors stay distinct across buildings.
    /// </summary>
    public string DisplayName => Building.DisplayName + " · " + Name;

    /// <summary>The floor's area in whole square metres, as the room lists show it.</summary>
    public double Area => Math.Round(Rooms.Sum(r => r.Room.FloorArea));

    public int PassedRooms => Rooms.Count(r => r.RoomStatus == RoomStatus.Passed);

    public int FailedRooms => Rooms.Count(r => r.RoomStatus == RoomStatus.Failed);

    public bool HasSelection => Rooms.Any(r => r.IsSelected);

    /// <summary>
    /// Before any analysis every room's status is null, so this stays false until at least one room
    /// has an annual comfort value.
    /// </summary>
    public bool HasPassFailData => Rooms.Any(r => r.RoomStatus != null);

    public override string ToString() => DisplayName;

    private void Refresh()
    {
        RaisePropertyChanged(nameof(Area));
        RaisePropertyChanged(nameof(PassedRooms));
        RaisePropertyChanged(nameof(FailedRooms));
        RaisePropertyChanged(nameof(HasPassFailData));
    }
}
