/*
 * Hosts a room data grid grouped by floor, plus a separate room list window that opens and closes
 * alongside the panel's tabs. The constructor resolves the view model and a window factory from
 * AvaloniaContext, wraps the view model's rooms in a grouped collection view, and replaces the
 * grid's group header template with a FloorView per floor. Changes to that collection recompute
 * which room is last in each affected floor group. Only one room list window exists at a time,
 * tracked in _roomListWindowInstance and IsRoomListOpen; closing it clears both and re-queries
 * command state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Styling;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.BuildingPerformance;
using Eltador.Views.BuildingPerformance;
using Eltador.Localization;
using System;
using System.Linq;
using Eltador.BuildingPerformance;
using Eltador.ViewModels;

namespace Eltador.Views.BuildingPerformance;

public partial class ThermalComfortPanel : UserControl
{
    public static readonly RoutedCommand ToggleRoomListWindowCommand = new("ToggleRoomListWindow");

    /// <summary>
    /// Registered with a getter only, so bindings and styles can observe whether the room list
    /// window is open, but cannot set it through the property system.
    /// </summary>
    public static readonly DirectProperty<ThermalComfortPanel, bool> ShowCloseWindowPromptProperty =
        AvaloniaProperty.RegisterDirect<ThermalComfortPanel, bool>(
            nameof(IsRoomListOpen),
            i => i.IsRoomListOpen);
    
    private bool _isRoomListOpen;
    private readonly ThermalComfortPanelViewModel _viewModel;
    private readonly Func<RoomListWindow> _roomListWindowFactory;
    /// <summary>
    /// Non-null only while the room list window is showing; OnRoomListWindowClosed sets it back to
    /// null.
    /// </summary>
    private RoomListWindow? _roomListWindowInstance;

    public DataGridCollectionView Buildings { get; }

    public bool IsRoomListOpen
    {
        get => _isRoomListOpen;
        // SetAndRaise raises a change notification only when the value actually changes.
        set => base.SetAndRaise(ShowCloseWindowPromptProperty, ref _isRoomListOpen, value);
    }

    public ThermalComfortPanel()
    {
        AvaloniaContext.Current.Resolve(out _viewModel);
        AvaloniaContext.Current.Resolve(out _roomListWindowFactory);
        AvaloniaContext.Current.Resolve(out IApplicationState applicationState);

        DataContext = _viewModel;
        // Rooms are grouped by their Floor property, so each group's Key is a FloorViewModel;
        // OnRoomsChanged relies on this to match groups to changed rooms.
        Buildings = new DataGridCollectionView(_viewModel.RoomsData);
        Buildings.GroupDescriptions.Add(new DataGridPathGroupDescription(nameof(RoomViewModel.Floor)));
        
        InitializeComponent();

        // Only changes to SelectedRoomFilterCount and BulkRoomType trigger this handler, which
        // makes routed commands re-evaluate CanExecute.
        PropertyChangedWeakEventManager.AddHandler(_viewModel, (_, _) =>
        {
            RoutedCommand.InvalidateRequerySuggested();
        }, applicationState.CurrentModeSubscriptionLifetime, nameof(ThermalComfortPanelViewModel.SelectedRoomFilterCount), nameof(ThermalComfortPanelViewModel.BulkRoomType));

        CollectionChangedWeakEventManager.AddHandler(Buildings, OnBuildingsChanged, applicationState.CurrentModeSubscriptionLifetime);
        
        // The unsubscribe lambda lets the weak handler detach itself from GuiModeChanging when the
        // subscription lifetime ends.
        applicationState.GuiModeChanging += WeakEventHandler.Build<GuiModeChangingEventArgs>(OnGuiModeChanging, applicationState.CurrentModeSubscriptionLifetime, h => applicationState.GuiModeChanging -= h);

        RoomsGrid.RowGroupTheme = new ControlTheme
        {
            BasedOn = RoomsGrid.RowGroupTheme,
            TargetType = typeof(DataGridRowGroupHeader),
            Setters =
            {
                new Setter(
                TemplateProperty,
                new FuncControlTemplate<DataGridRowGroupHeader>((h, s) =>
                {
                    // The header's DataContext is the group key (the floor), so the bindings below
                    // that have no Source resolve against the floor rather than the panel view
                    // model.
                    FloorView view = new()
                    {
                        [!DataContextProperty] = new Binding(nameof(DataGridCollectionViewGroup.Key), BindingMode.OneWay),
                        [!MarginProperty] = new TemplateBinding(MarginProperty),
                        [!FloorView.IsAreaVisibleProperty] = new MultiBinding
                        {
                            Converter = BoolConverters.Or,
                            Bindings =
                            {
                                new Binding(nameof(_viewModel.IsFiltered))
                                {
                                    Source = _viewModel
                                },
                                new MultiBinding
                                {
                                    Converter = BoolConverters.And,
                                    Bindings =
                                    {
                                        new Binding(nameof(_viewModel.ShowPassedRooms))
                                        {
                                            Converter = BoolConverters.Not
                                        },
                                        new Binding(nameof(_viewModel.ShowFailedRooms))
                                        {
                                            Converter = BoolConverters.Not
                                        },
                                    }
                                }
                            }
                        },
                        [!FloorView.IsStatusVisibleProperty] = new MultiBinding
                        {
                            Converter = BoolConverters.And,
                            Bindings =
                            {
                                new Binding(nameof(_viewModel.IsFiltered))
                                {
                                    Source = _viewModel,
                                    Converter = BoolConverters.Not
                                },
                                new Binding(nameof(_viewModel.HasPassFailData)),
                            }
                        },
                        [!ToolTip.TipProperty] = new Binding(nameof(_viewModel.Tooltip))
                    };

                    // Named elements inside the generated FloorView are registered in the
                    // template's name scope, so they can be found by name like parts of a XAML
                    // template.
                    foreach (StyledElement element in view.GetSelfAndLogicalDescendants().OfType<StyledElement>().Where(e => e.Name is not null))
                    {
                        element.RegisterInNameScope(s);
                    }

                    return view;
                }))
            }
        };
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        // Refreshing rebuilds the grouped view once the control is loaded.
        Buildings.Refresh();
    }

    private void OnBuildingsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
            {
                // Only the floors of added or removed rooms are recomputed; a null item list
                // yields an empty set, so no group changes.
                IEnumerable<RoomViewModel> rooms = e.NewItems?.OfType<RoomViewModel>() ?? [];
                OnRoomsChanged(rooms);
                break;
            }
            case NotifyCollectionChangedAction.Remove:
            {
                IEnumerable<RoomViewModel> rooms = e.OldItems?.OfType<RoomViewModel>() ?? [];
                OnRoomsChanged(rooms);
                break;
            }
            case NotifyCollectionChangedAction.Reset:
                // A reset carries no item list, so every room currently in the view is used, which
                // recomputes all floors.
                OnRoomsChanged();
                break;
        }
    }
    
    private void OnRoomsChanged()
    {
        IEnumerable<RoomViewModel> rooms = Buildings.OfType<RoomViewModel>();
        OnRoomsChanged(rooms);
    }

    private void OnRoomsChanged(IEnumerable<RoomViewModel> rooms)
    {
        IAvaloniaReadOnlyList<object?>? groups = Buildings.Groups;
        // Groups is null when the view has not produced grouping, so there is nothing to update.
        if (groups is null)
            return;
        
        HashSet<FloorViewModel> floorsWithChanges = rooms
            .Select(room => room.Floor)
            .Distinct()
            .ToHashSet();

        foreach (DataGridCollectionViewGroup group in groups.OfType<DataGridCollectionViewGroup>())
        {
            // Skips non-floor keys and floors untouched by this change.
            if (group.Key is not FloorViewModel floor || !floorsWithChanges.Contains(floor))
                continue;

            foreach ((int i, RoomViewModel room) in group.Items.OfType<RoomViewModel>().Index())
            {
                // Exactly one room per group, the final item, is flagged. With three rooms on a
                // floor, the indices are 0, 1 and 2 and Count - 1 is 2, so only the third room
                // gets true.
                room.IsLastVisible = i == group.Items.Count - 1;
            }
        }
    }
    
    private void OpenRoomListWindow_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
    {
        // Disables the open command while the window is showing, which keeps it to one instance.
        e.CanExecute = !IsRoomListOpen;
    }

    private void OpenRoomListWindow_Executed(object? sender, ExecutedRoutedEventArgs e)
    {
        if (_roomListWindowInstance is null)
        {
            _roomListWindowInstance = _roomListWindowFactory();
            _roomListWindowInstance.Closed += OnRoomListWindowClosed;
            _roomListWindowInstance.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Showing the window with the host window as its owner lets CenterOwner position it.
            // The null-forgiving operator assumes the panel is inside a window.
            _roomListWindowInstance.Show(this.GetWindow()!);
            IsRoomListOpen = true;
            // Opening the window also switches the panel to the analysis tab.
            TabControl.SelectedItem = AnalysisTabItem;
        }
    }

    private void OnRoomListWindowClosed(object? sender, EventArgs e)
    {
        _roomListWindowInstance = null;
        IsRoomListOpen = false;
        // Re-enables the open command, whose CanExecute depends on IsRoomListOpen.
        RoutedCommand.InvalidateRequerySuggested();
    }
    
    private void ApplyFilters_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = true;
    }

    private void ApplyFilters_Executed(object? sender, ExecutedRoutedEventArgs e)
    {
    }
    
    private void OnGuiModeChanging(object? sender, GuiModeChangingEventArgs e)
    {
        // Closing raises Closed, so OnRoomListWindowClosed resets the tracked state when the GUI
        // mode changes.
        _roomListWindowInstance?.Close();
    }
    
    private void SelectAll_Click(object? sender, RoutedEventArgs e)
    {
        // The view model decides what setting this flag selects.
        _viewModel.SelectDeselectAllRooms = true;
    }

    private void TabControl_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Choosing the room list tab closes the separate window, so the room list is not shown in
        // both the tab and the window.
        if (sender is TabControl tabControl && Equals(tabControl.SelectedItem, RoomListTabItem))
        {
            _roomListWindowInstance?.Close();
        }
    }
}
