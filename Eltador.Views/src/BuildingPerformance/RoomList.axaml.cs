using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Avalonia.Threading;

using Eltador.AvaloniaTheme;
using Eltador.BuildingPerformance;
using Eltador.ViewModels;
using Eltador.ViewModels.BuildingPerformance;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace Eltador.Views.BuildingPerformance;

public partial class RoomList : UserControl
{
	public RoomList()
	{
		AvaloniaContext.Current.Resolve(out _viewModel);
		AvaloniaContext.Current.Resolve<IApplicationState>(out var applicationState);
		DataContext = _viewModel;
		
		// The view is built before InitializeComponent so the grid's binding to Buildings finds it
		// at first load.
		Buildings = new DataGridCollectionView(_viewModel.RoomsData);
		Buildings.GroupDescriptions.Add(new DataGridPathGroupDescription(nameof(RoomViewModel.Floor)));

		InitializeComponent();

		// Only these two properties re-query command state, keeping every other view-model change
		// from re-evaluating all commands.
		PropertyChangedWeakEventManager.AddHandler(_viewModel, (_, _) => RoutedCommand.InvalidateRequerySuggested(null),
			applicationState.CurrentModeSubscriptionLifetime,
			new[] { nameof(ThermalComfortPanelViewModel.SelectedRoomFilterCount), nameof(ThermalComfortPanelViewModel.BulkRoomType) });

		CollectionChangedWeakEventManager.AddHandler(Buildings, OnBuildingsChanged, applicationState.CurrentModeSubscriptionLifetime);

		RoomsGrid.RowGroupTheme = new ControlTheme
		{
			BasedOn = RoomsGrid.RowGroupTheme,
			TargetType = typeof(DataGridRowGroupHeader),
			Setters =
			{
				new Setter(DataGridRowGroupHeader.SublevelIndentProperty, 0.0),
				new Setter(TemplateProperty, new FuncControlTemplate<DataGridRowGroupHeader>((h, s) =>
				{
					var floorView = new FloorView
					{
						[!DataContextProperty] = new Binding(nameof(DataGridCollectionViewGroup.Key), BindingMode.OneWay),
						[!MarginProperty] = new TemplateBinding(MarginProperty),
					};

					// Note: We are setting multiple triggers in code here, because we need one FloorView per group header.
					// If we move the trigger into AXAML then every combination of trigger values would share a single FloorView.
					floorView[!FloorView.IsStatusVisibleProperty] =
						new MultiBinding
						{
							Converter = BoolConverters.And,
							Bindings =
							{
								new Binding(nameof(ThermalComfortPanelViewModel.IsFiltered))
								{
									// The status is shown only while no filter is active and the
									// group's data has pass or fail data.
									Source = _viewModel,
									Converter = BoolConverters.Not,
								},
								new Binding("HasPassFailData")
							}
						};
					floorView.Classes.Add("ExpandedView");

					// Registers the named parts of each header in that header's template scope so
					// they can be found by name inside it.
					foreach (var styledElement in floorView.GetSelfAndLogicalDescendants().OfType<StyledElement>().Where(e => e.Name != null))
						styledElement.RegisterInNameScope(s);

					return floorView;
				})),
			}
		};
	}

	protected override void OnLoaded(RoutedEventArgs e)
	{
		base.OnLoaded(e);

		//Workaround because the group headers ("Floor N")
		//do not reposition themselves correctly when unhiding the last group.

		Buildings.Refresh();
		RebuildVisualTree();
	}

	private void OnBuildingsChanged(object? sender, NotifyCollectionChangedEventArgs e)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
			{
				var roomsAdded = e.NewItems?.OfType<RoomViewModel>() ?? Array.Empty<RoomViewModel>();
				OnRoomsChanged(roomsAdded);
				return;
			}
			case NotifyCollectionChangedAction.Remove:
			{
				var roomsRemoved = e.OldItems?.OfType<RoomViewModel>() ?? Array.Empty<RoomViewModel>();
				OnRoomsChanged(roomsRemoved);
				return;
			}
			case NotifyCollectionChangedAction.Reset:
			{
				// A reset carries no item list, so every room in the view is treated as changed.
				OnRoomsChanged();
				RebuildVisualTree();
				return;
			}
			default:
			{
				// Irrelevant. We do not care about "Replace" and "Move" operations.
				return;
			}
		}
	}
	
	//Sets IsLastVisible on the rooms, which is used to hide the bottom border of the last room
	//Only consider visible rooms when setting this.
	//Because of this, we cannot use TagList's IsLastElement.
	private void OnRoomsChanged()
	{
		var roomsChanged = Buildings.OfType<RoomViewModel>();
		OnRoomsChanged(roomsChanged);
	}

	//Overload that takes in an overflow enumerable of the rooms which changed since the last update
	private void OnRoomsChanged(IEnumerable<RoomViewModel> rooms)
	{
		// Groups is null until the view has grouped its items, and then there is nothing to mark
		// yet.
		if (Buildings.Groups is not { } floorGroups)
			return;

		//Sets IsLastVisible on the rooms, which is used to hide the bottom border of the last room
		//Only consider visible rooms when setting this.
		//Because of this, we cannot use TagList's IsLastElement.
		var changedFloors = rooms.Select(room => room.Floor).Distinct().ToHashSet();
		
		foreach (var floorGroup in floorGroups.OfType<DataGridCollectionViewGroup>())
		{
			//If the cast is not successful then this group is the fake "last" group that WPF creates to display
			//new rows that are being added to the list. So we just ignore that group, this muddles the math if we take it into account.
			if (floorGroup.Key is FloorViewModel floor && changedFloors.Contains(floor))
			{
				foreach (var (i, room) in floorGroup.Items.OfType<RoomViewModel>().Index())
				{
					// Indexes count only the group's items, so the last room of each floor gets
					// true and every earlier one gets false. With 3 rooms on a floor, only index 2
					// is marked.
					room.IsLastVisible = (i == floorGroup.Items.Count - 1);
				}
			}
		}

	}

	//Completely and correctly redraws the visual tree when the ItemsSource on the grid is changed
	private void RebuildVisualTree()
	{
		// Queued at Loaded priority, so the swap runs after the current layout pass rather than
		// inside the event that requested it.
		_rebuildVisualTreeTask ??= Dispatcher.UIThread.InvokeAsync(async () =>
		{
			//Workaround because the group headers ("Floor N")
			//do not reposition themselves correctly when unhiding the last group.
			var currentItemsSource = RoomsGrid.ItemsSource;
			RoomsGrid.ItemsSource = null;
			// Yielding between null and restore lets the grid tear down its rows and group headers
			// before the same source is assigned again; reassigning it straight away would not
			// rebuild the layout.
			await Task.Delay(1);
			RoomsGrid.ItemsSource = currentItemsSource;
			RoomsGrid.InvalidateArrange();
			RoomsGrid.InvalidateMeasure();
			// Cleared only after the swap finishes, so calls made while a rebuild is pending reuse
			// that task instead of stacking a second null/restore cycle.
			_rebuildVisualTreeTask = null;
		}, DispatcherPriority.Loaded);
	}
}
