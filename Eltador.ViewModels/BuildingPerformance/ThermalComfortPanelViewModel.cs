/*
 * Drives the thermal comfort tab over the handler's shared room list. The check boxes and the text
 * filter feed one predicate, and the filtered view re-runs it whenever a filter, a room's type or
 * a room's status changes. Room property notices also keep the selection counts and command states
 * current. The engine's start, completion, error and cancel events switch the busy flag,
 * completion marks the result valid, and a geometry or material change turns a valid result
 * invalid. Analyze sends the user's room types along with the settings.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Eltador.BuildingPerformance;
using Eltador.Collections;

namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>The thermal comfort tab: the detected rooms, their filters, selection and bulk room-type
/// assignment, and starting the analysis.</summary>
public class ThermalComfortPanelViewModel : ObservableObject
{
    private readonly IBuildingPerformanceEngine _engine;
    private readonly RoomDetectionHandler _roomDetectionHandler;
    private readonly BuildingPerformanceSettingsViewModel _settings;
    private readonly RelayCommand _analyzeCommand;
    private readonly RelayCommand _assignRoomTypeCommand;
    private bool _isAnalysisInProgress;
    private string? _mainFilter;
    private RoomType? _bulkRoomType;
    private AnalysisResultState _analysisResultState = AnalysisResultState.NotAvailable;
    private int _selectedRoomCount;

    public ThermalComfortPanelViewModel(IBuildingPerformanceEngine engine, RoomDetectionHandler roomDetectionHandler, BuildingPerformanceSettingsViewModel settings, BuildingPerformanceState state)
    {
        _engine = engine;
        _roomDetectionHandler = roomDetectionHandler;
        _settings = settings;

        // One check box per enum value. Concat<RoomFilterCheckboxItem> upcasts both lists, so a
        // single loop wires every box to OnFiltersChanged.
        RoomStatuses = Enum.GetValues<RoomStatus>().Select(s => new RoomStatusCheckboxItem(s)).ToList();
        RoomTypes = Enum.GetValues<RoomType>().Select(t => new RoomTypeCheckboxItem(t)).ToList();
        foreach (var item in RoomStatuses.Concat<RoomFilterCheckboxItem>(RoomTypes))
        {
            item.PropertyChanged += (_, _) => OnFiltersChanged();
        }

        // The view filters the handler's list through IsVisible. IsVisible reads MainFilter and
        // the boxes, so Filter() must be called again whenever they change.
        RoomsData = new FilteredObservableCollectionView<RoomViewModel>(roomDetectionHandler.Rooms, IsVisible);
        // A new detection clears and refills this list; each change re-wires the room handlers and
        // refreshes the counts.
        roomDetectionHandler.Rooms.CollectionChanged += (_, _) => OnRoomsChanged();

        // Analysis can run only while none is running and the settings are complete; both inputs
        // call RaiseCanExecuteChanged when they change.
        _analyzeCommand = new RelayCommand(Analyze, () => !IsAnalysisInProgress && _settings.IsComplete);
        // Assignment needs a chosen type and at least one selected room in the full list, shown or
        // hidden.
        _assignRoomTypeCommand = new RelayCommand(AssignRoomType, () => BulkRoomType != null && SelectedRoomCount > 0);
        AnalyzeCommand = _analyzeCommand;
        AssignRoomTypeCommand = _assignRoomTypeCommand;
        // Cancelling clears the chosen type and deselects every shown room through
        // SelectDeselectAllRooms.
        CancelBulkAssignCommand = new RelayCommand(() => { BulkRoomType = null; SelectDeselectAllRooms = false; });
        // A parameter that is not a RoomViewModel becomes null, and FocusRoom then does nothing.
        FocusRoomCommand = new RelayCommand(p => FocusRoom(p as RoomViewModel));
        ClearFiltersCommand = new RelayCommand(ClearFilters);

        engine.AnalysisStarted += (_, _) => IsAnalysisInProgress = true;
        engine.AnalysisCompleted += (_, _) =>
        {
            IsAnalysisInProgress = false;
            AnalysisResultState = AnalysisResultState.Valid;
        };
        // Errors and cancels end the busy state but leave AnalysisResultState unchanged.
        engine.AnalysisError += (_, _) => IsAnalysisInProgress = false;
        engine.AnalysisCanceled += (_, _) => IsAnalysisInProgress = false;
        state.ProjectGeometryOrMaterialsChanged += (_, _) =>
        {
            // Only a valid result becomes invalid; NotAvailable stays, as there is no result to
            // outdate.
            if (AnalysisResultState == AnalysisResultState.Valid)
            {
                AnalysisResultState = AnalysisResultState.Invalid;
            }
        };
        roomDetectionHandler.RoomTypeChanged += (_, _) => RoomTypeChanged?.Invoke(this, EventArgs.Empty);
        settings.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(BuildingPerformanceSettingsViewModel.SelectedBuildingType))
            {
                RaisePropertyChanged(nameof(SelectedBuildingType));
            }
            // Every settings property change re-checks the Analyze command, so its state follows
            // _settings.IsComplete.
            _analyzeCommand.RaiseCanExecuteChanged();
        };
        if (engine.LastResult != null)
        {
            // Sets the field directly, so no change notice is raised during construction.
            _analysisResultState = AnalysisResultState.Valid;
        }
    }

    /// <summary>The rooms the filters let through, for the room grids.</summary>
    public FilteredObservableCollectionView<RoomViewModel> RoomsData { get; }

    public ICommand AnalyzeCommand { get; }

    public ICommand AssignRoomTypeCommand { get; }

    public ICommand CancelBulkAssignCommand { get; }

    public ICommand FocusRoomCommand { get; }

    public ICommand ClearFiltersCommand { get; }

    public IReadOnlyList<RoomStatusCheckboxItem> RoomStatuses { get; }

    public IReadOnlyList<RoomTypeCheckboxItem> RoomTypes { get; }

    /// <summary>The checked filters, shown as tags.</summary>
    public ObservableCollection<RoomFilterCheckboxItem> SelectedRoomFilters { get; } = new();

    public int SelectedRoomFilterCount => SelectedRoomFilters.Count;

    /// <summary>Text matched against room names and types.</summary>
    public string? MainFilter
    {
        get => _mainFilter;
        set
        {
            if (SetProperty(ref _mainFilter, value))
            {
                OnFiltersChanged();
            }
        }
    }

    /// <summary>
    /// Text made only of whitespace does not count as a filter, the same as in IsVisible.
    /// </summary>
    public bool IsFiltered => !string.IsNullOrWhiteSpace(MainFilter) || SelectedRoomFilterCount > 0;

    public bool ShowPassedRooms => RoomStatuses.Any(s => s.IsChecked && s.RoomStatus == RoomStatus.Passed);

    public bool ShowFailedRooms => RoomStatuses.Any(s => s.IsChecked && s.RoomStatus == RoomStatus.Failed);

    public bool HasPassFailData => _roomDetectionHandler.Rooms.Any(r => r.RoomStatus != null);

    /// <summary>
    /// For example, 12 shown rooms out of 40 give the format arguments 12 and 40.
    /// </summary>
    public string Tooltip => string.Format(Localization.BuildingPerformance.ThermalComfort_RoomCount_Tooltip, RoomsData.Count, TotalRoomCount);

    public bool IsAnalysisInProgress
    {
        get => _isAnalysisInProgress;
        private set
        {
            if (SetProperty(ref _isAnalysisInProgress, value))
            {
                _analyzeCommand.RaiseCanExecuteChanged();
            }
        }
    }

    public AnalysisResultState AnalysisResultState { get => _analysisResultState; private set => SetProperty(ref _analysisResultState, value); }

    public RoomType? BulkRoomType
    {
        get => _bulkRoomType;
        set
        {
            if (SetProperty(ref _bulkRoomType, value))
            {
                _assignRoomTypeCommand.RaiseCanExecuteChanged();
            }
        }
    }

    public BuildingType? SelectedBuildingType => _settings.SelectedBuildingType;

    public bool AllRoomTypesAssigned => _roomDetectionHandler.Rooms.All(r => r.Type != null);

    public int TotalRoomCount => _roomDetectionHandler.Rooms.Count;

    public int SelectedRoomCount => _roomDetectionHandler.Rooms.Count(r => r.IsSelected);

    /// <summary>True when every shown room is selected; setting it selects or deselects the shown rooms.</summary>
    public bool? SelectDeselectAllRooms
    {
        // True when at least one room is shown and all shown rooms are selected, null when only
        // some are, and false when none are or no room is shown; 3 shown with 1 selected gives
        // null.
        get => RoomsData.Count > 0 && RoomsData.All(r => r.IsSelected) ? true : RoomsData.Any(r => r.IsSelected) ? null : false;
        set
        {
            foreach (var room in RoomsData)
            {
                // A null value deselects, like false. Only shown rooms are touched; hidden rooms
                // keep their selection.
                room.IsSelected = value == true;
            }
        }
    }

    /// <summary>Rooms were selected while none was before: types can be assigned to all of them now.</summary>
    public event EventHandler? BulkRoomTypeAssignmentEnabled;

    public event EventHandler? RoomTypeChanged;

    private bool IsVisible(RoomViewModel room)
    {
        // The text matches a room name or a room type name, ignoring case in the current culture.
        // A room without a type can match only by its name.
        if (!string.IsNullOrWhiteSpace(MainFilter)
            && !room.Name.Contains(MainFilter, StringComparison.CurrentCultureIgnoreCase)
            && !(room.Type?.ToString().Contains(MainFilter, StringComparison.CurrentCultureIgnoreCase) ?? false))
        {
            return false;
        }

        var statuses = RoomStatuses.Where(s => s.IsChecked).ToList();
        var types = RoomTypes.Where(t => t.IsChecked).ToList();
        // Checked boxes in one group are ORed, and the two groups are ANDed; a group with nothing
        // checked lets every room through. With both statuses checked, rooms without analysis
        // values are hidden, because their null status matches neither box.
        return (statuses.Count == 0 || statuses.Any(s => s.Matches(room))) && (types.Count == 0 || types.Any(t => t.Matches(room)));
    }

    private void OnFiltersChanged()
    {
        var checkedItems = RoomStatuses.Concat<RoomFilterCheckboxItem>(RoomTypes).Where(i => i.IsChecked).ToList();
        // The tag list is rebuilt only when the checked items differ in identity or order, so
        // unchanged tags are not re-added.
        if (!checkedItems.SequenceEqual(SelectedRoomFilters))
        {
            SelectedRoomFilters.Clear();
            foreach (var item in checkedItems)
            {
                SelectedRoomFilters.Add(item);
            }
        }

        // The view is filtered again before Tooltip and SelectDeselectAllRooms are raised, because
        // both read RoomsData.
        RoomsData.Filter();
        RaisePropertyChanged(nameof(SelectedRoomFilterCount));
        RaisePropertyChanged(nameof(IsFiltered));
        RaisePropertyChanged(nameof(ShowPassedRooms));
        RaisePropertyChanged(nameof(ShowFailedRooms));
        RaisePropertyChanged(nameof(Tooltip));
        RaisePropertyChanged(nameof(SelectDeselectAllRooms));
    }

    private void OnRoomsChanged()
    {
        foreach (var room in _roomDetectionHandler.Rooms)
        {
            // Removing the handler before adding it keeps one handler per room, even though this
            // runs on every change of the list.
            room.PropertyChanged -= OnRoomPropertyChanged;
            room.PropertyChanged += OnRoomPropertyChanged;
        }

        RaisePropertyChanged(nameof(TotalRoomCount));
        RaisePropertyChanged(nameof(SelectedRoomCount));
        RaisePropertyChanged(nameof(AllRoomTypesAssigned));
        RaisePropertyChanged(nameof(HasPassFailData));
        RaisePropertyChanged(nameof(Tooltip));
        _analyzeCommand.RaiseCanExecuteChanged();
    }

    private void OnRoomPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(RoomViewModel.IsSelected):
                // _selectedRoomCount holds the count from the previous selection change, so
                // wasNone tells whether this is the first selection from none. Selecting one room
                // out of zero fires the event; selecting a second does not.
                var wasNone = _selectedRoomCount == 0;
                _selectedRoomCount = SelectedRoomCount;
                RaisePropertyChanged(nameof(SelectedRoomCount));
                RaisePropertyChanged(nameof(SelectDeselectAllRooms));
                _assignRoomTypeCommand.RaiseCanExecuteChanged();
                // The cast holds because OnRoomsChanged attaches this handler only to
                // RoomViewModels.
                if (wasNone && ((RoomViewModel)sender!).IsSelected)
                {
                    BulkRoomTypeAssignmentEnabled?.Invoke(this, EventArgs.Empty);
                }
                break;
            case nameof(RoomViewModel.Type):
                // A new type can move a room into or out of both the type filter and the text
                // filter.
                RaisePropertyChanged(nameof(AllRoomTypesAssigned));
                RoomsData.Filter();
                break;
            case nameof(RoomViewModel.RoomStatus):
                // RoomViewModel raises RoomStatus whenever its analysis values change, which can
                // move the room under the status filter.
                RaisePropertyChanged(nameof(HasPassFailData));
                RoomsData.Filter();
                break;
        }
    }

    private void Analyze()
    {
        // If the settings cannot be read, nothing starts; the busy flag stays off, because only
        // the engine's AnalysisStarted sets it.
        if (!_settings.TryGetSettings(out var settings))
        {
            return;
        }

        // Only rooms with a type are sent, keyed by room id; ToDictionary throws on a repeated id.
        var roomTypes = _roomDetectionHandler.Rooms.Where(r => r.Type != null).ToDictionary(r => r.Room.Id, r => r.Type!.Value);
        // The with expression copies the settings record and replaces only RoomTypes.
        _engine.StartAnalysis(settings with { RoomTypes = roomTypes.ToImmutableDictionary() });
    }

    private void AssignRoomType()
    {
        foreach (var room in _roomDetectionHandler.Rooms.Where(r => r.IsSelected))
        {
            // Setting Type is forwarded as RoomTypeChanged through the handler, and deselecting
            // each room updates the selection counts through OnRoomPropertyChanged.
            room.Type = BulkRoomType;
            room.IsSelected = false;
        }

        // Clearing the type afterwards disables the command until a new type is chosen.
        BulkRoomType = null;
    }

    /// <summary>Selects the room alone, so the grid and the bulk actions act on it.</summary>
    private void FocusRoom(RoomViewModel? room)
    {
        if (room == null)
        {
            return;
        }

        foreach (var other in _roomDetectionHandler.Rooms)
        {
            // Every other room in the full list, shown or hidden, is deselected.
            other.IsSelected = ReferenceEquals(other, room);
        }
    }

    private void ClearFilters()
    {
        foreach (var item in RoomStatuses.Concat<RoomFilterCheckboxItem>(RoomTypes))
        {
            // Each box that changes calls OnFiltersChanged on its own; clearing MainFilter then
            // filters once more, but only if it was not already null.
            item.IsChecked = false;
        }

        MainFilter = null;
    }
}
