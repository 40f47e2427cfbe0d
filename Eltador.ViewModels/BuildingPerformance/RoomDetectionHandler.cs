/*
 * Turns the engine's room detections and analysis results into view models that the mode's views
 * share. Each detection rebuilds the building, floor and room lists from scratch and carries over
 * the types of rooms whose ids come again. Each analysis attaches per-room values by room id and
 * per-building values by index, then bumps the shared version counter. The constructor replays the
 * engine's last detection before its last result, so the result is attached to rooms that already
 * exist.
 */
using System.Collections.ObjectModel;
using Eltador.BuildingPerformance;

namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>Keeps the buildings, floors and rooms of the engine's last detection, with the last analysis'
/// values attached, for every view of the mode.</summary>
public class RoomDetectionHandler : ObservableObject
{
    private readonly BuildingPerformanceState _state;
    private bool _hasValidThermalComfort;

    public RoomDetectionHandler(IBuildingPerformanceEngine engine, BuildingPerformanceState state)
    {
        _state = state;
        engine.RoomsDetected += (_, e) => OnRoomsDetected(e.Result);
        engine.AnalysisCompleted += (_, e) => OnAnalysisCompleted(e.Result);

        if (engine.LastRoomDetection is { } detection)
        {
            OnRoomsDetected(detection);
        }

        if (engine.LastResult is { } result)
        {
            OnAnalysisCompleted(result);
        }
    }

    public ObservableCollection<BuildingViewModel> Buildings { get; } = new();

    public ObservableCollection<RoomViewModel> Rooms { get; } = new();

    /// <summary>The last analysis holds comfort values for its rooms.</summary>
    public bool HasValidThermalComfort { get => _hasValidThermalComfort; private set => SetProperty(ref _hasValidThermalComfort, value); }

    /// <summary>A room's type changed (by the user).</summary>
    public event EventHandler? RoomTypeChanged;

    private void OnRoomsDetected(BuildingPerformanceRoomDetection detection)
    {
        // Room types the user chose stay with rooms of the same id.
        var types = Rooms.Where(r => r.Type != null).ToDictionary(r => r.Room.Id, r => r.Type);

        Rooms.Clear();
        Buildings.Clear();
        // A fresh detection carries no analysis values, so comfort counts as invalid until the
        // next analysis completes.
        HasValidThermalComfort = false;

        foreach (var building in detection.Buildings)
        {
            var buildingViewModel = new BuildingViewModel(building);
            foreach (var floor in building.Floors)
            {
                buildingViewModel.Floors.Add(new FloorViewModel(floor, buildingViewModel));
            }
            Buildings.Add(buildingViewModel);
        }

        foreach (var room in detection.Rooms)
        {
            // A room goes to the floor of the same level in the building of the same index.
            var floor = Buildings.FirstOrDefault(b => b.Index == room.BuildingIndex)?.Floors.FirstOrDefault(f => f.Floor.Level == room.FloorLevel);
            // A room whose building or floor is not in the detection goes into neither the floor's
            // list nor the flat list.
            if (floor == null)
            {
                continue;
            }

            var roomViewModel = new RoomViewModel(room, floor);
            if (types.TryGetValue(room.Id, out var type))
            {
                // This replaces the detection's own type, which the RoomViewModel constructor
                // took. The handler is attached only afterwards, so this restore raises no
                // RoomTypeChanged.
                roomViewModel.Type = type;
            }
            // Forwards each room's type change as this handler's event, with the room as the
            // sender.
            roomViewModel.TypeChanged += (_, _) => RoomTypeChanged?.Invoke(roomViewModel, EventArgs.Empty);
            floor.Rooms.Add(roomViewModel);
            Rooms.Add(roomViewModel);
        }
    }

    private void OnAnalysisCompleted(BuildingPerformanceAnalysisResult result)
    {
        // ToDictionary throws if the result lists the same room id twice.
        var analyzed = result.Rooms.ToDictionary(r => r.RoomId);
        foreach (var room in Rooms)
        {
            // A room missing from the result gets null, which clears the values of an earlier
            // analysis.
            room.AnalyzedRoom = analyzed.GetValueOrDefault(room.Room.Id);
        }

        foreach (var building in Buildings)
        {
            building.AnalyzedBuilding = result.Buildings.FirstOrDefault(b => b.Index == building.Index);
        }

        // Needs at least one room and annual comfort on every room; for example, ten rooms with
        // one lacking comfort give false.
        HasValidThermalComfort = Rooms.Count > 0 && Rooms.All(r => r.AnalyzedRoom?.AnnualComfort != null);
        // The counter goes up after all values are attached, so anything reacting to Versions sees
        // complete data.
        _state.Versions++;
    }
}
