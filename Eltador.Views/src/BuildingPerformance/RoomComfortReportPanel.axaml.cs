/*
 * Shows a thermal comfort report for the rooms of one selected building, or of all detected
 * buildings when none is selected. The constructor resolves its collaborators from
 * AvaloniaContext. It subscribes to the analysis engine's completed, error and canceled events and
 * to the section tool's SelectedBuilding, and each of these runs Update. Update rebuilds the
 * monthly bar chart, then recomputes the yearly comfort split and the lowest annual comfort hours,
 * and both steps move themselves onto the UI thread. Buildings and Rooms are filtered views over
 * RoomHandler's collections: buildings are filtered by name text, rooms by the selected building.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.BuildingPerformance;
using Eltador.Collections;
using Eltador.ViewModels;
using Eltador.ViewModels.BuildingPerformance;
using Avalonia.Threading;
using System.ComponentModel;

using Localization = Eltador.Localization;

namespace Eltador.Views.BuildingPerformance;

public partial class RoomComfortReportPanel : UserControl
{
    /// <summary>
    /// Twelve localized month labels. The length of this array sets both the number of bar chart
    /// items and the size of the aggregate monthly array.
    /// </summary>
    private static readonly string[] Months =
    [
        Localization.Miscellaneous.Generic_January,
        Localization.Miscellaneous.Generic_February,
        Localization.Miscellaneous.Generic_March,
        Localization.Miscellaneous.Generic_April,
        Localization.Miscellaneous.Generic_May,
        Localization.Miscellaneous.Generic_June,
        Localization.Miscellaneous.Generic_July,
        Localization.Miscellaneous.Generic_August,
        Localization.Miscellaneous.Generic_September,
        Localization.Miscellaneous.Generic_October,
        Localization.Miscellaneous.Generic_November,
        Localization.Miscellaneous.Generic_December,
    ];

    public static readonly StyledProperty<ReportGranularity> GranularityProperty =
        AvaloniaProperty.Register<RoomComfortReportPanel, ReportGranularity>(nameof(Granularity), ReportGranularity.Yearly);

    /// <summary>
    /// Any change to this property runs Update through OnPropertyChanged, so the chart and the
    /// yearly values follow the selection.
    /// </summary>
    public static readonly StyledProperty<BuildingViewModel?> SelectedBuildingProperty =
        AvaloniaProperty.Register<RoomComfortReportPanel, BuildingViewModel?>(nameof(SelectedBuilding));

    /// <summary>
    /// A change re-applies the building name filter only; it does not recompute the report.
    /// </summary>
    public static readonly StyledProperty<string> BuildingFilterProperty =
        AvaloniaProperty.Register<RoomComfortReportPanel, string>(nameof(BuildingFilter), string.Empty);

    /// <summary>
    /// Direct properties keep their value in a field, and SetAndRaise notifies bindings only when
    /// the value actually changes.
    /// </summary>
    public static readonly DirectProperty<RoomComfortReportPanel, YearlyOverview?> YearlyProperty =
        AvaloniaProperty.RegisterDirect<RoomComfortReportPanel, YearlyOverview?>(
            nameof(Yearly), o => o.Yearly, (o, v) => o.Yearly = v);

    public static readonly DirectProperty<RoomComfortReportPanel, double?> LowestComfortHoursProperty =
        AvaloniaProperty.RegisterDirect<RoomComfortReportPanel, double?>(
            nameof(LowestComfortHours), o => o.LowestComfortHours, (o, v) => o.LowestComfortHours = v);

    public static readonly DirectProperty<RoomComfortReportPanel, ObservableCollection<BarChartItem>?> BarChartYAxisProperty =
        AvaloniaProperty.RegisterDirect<RoomComfortReportPanel, ObservableCollection<BarChartItem>?>(
            nameof(BarChartYAxis), o => o.BarChartYAxis, (o, v) => o.BarChartYAxis = v);

    /// <summary>
    /// This property is registered under the name IsMissingThermalComfort, so bindings must use
    /// that name.
    /// </summary>
    public static readonly DirectProperty<RoomComfortReportPanel, bool> IsBarchartEmptyProperty =
        AvaloniaProperty.RegisterDirect<RoomComfortReportPanel, bool>(
            nameof(IsMissingThermalComfort), o => o.IsMissingThermalComfort, (o, v) => o.IsMissingThermalComfort = v);

    /// <summary>
    /// Gets the room visualizator
    /// </summary>
    private readonly IBuildingPerformanceRoomVisualizator Visualizator;

    /// <summary>
    /// Gets or sets the selected granularity
    /// </summary>
    public ReportGranularity Granularity
    {
        get => GetValue(GranularityProperty);
        set => SetValue(GranularityProperty, value);
    }

    /// <summary>
    /// Gets the selected building
    /// </summary>
    public BuildingViewModel? SelectedBuilding
    {
        get => GetValue(SelectedBuildingProperty);
        set => SetValue(SelectedBuildingProperty, value);
    }

    public string BuildingFilter
    {
        get => GetValue(BuildingFilterProperty);
        set => SetValue(BuildingFilterProperty, value);
    }


    /// <summary>
    /// Gets the yearly overview
    /// </summary>
    public YearlyOverview? Yearly
    {
        get => _yearly;
        private set => SetAndRaise(YearlyProperty, ref _yearly, value);
    }

    /// <summary>
    /// Gets the lowest comfort hours of all the building.
    /// </summary>
    public double? LowestComfortHours
    {
        get => _lowestComfortHours;
        private set => SetAndRaise(LowestComfortHoursProperty, ref _lowestComfortHours, value);
    }

    /// <summary>
    /// Gets or sets the value of the Barchart values
    /// </summary>
    public ObservableCollection<BarChartItem>? BarChartYAxis
    {
        get => _barChartYAxis;
        set => SetAndRaise(BarChartYAxisProperty, ref _barChartYAxis, value);
    }

    public bool IsMissingThermalComfort
    {
        get => _isMissingThermalComfort;
        private set => SetAndRaise(IsBarchartEmptyProperty, ref _isMissingThermalComfort, value);
    }

    /// <summary>
    /// Resolved in the constructor; its SelectedBuilding is copied into this panel's
    /// SelectedBuilding whenever it changes.
    /// </summary>
    private SectionToolWindowViewModel? _sectionToolViewModel;


    /// <summary>
    /// Initializes a new instance of the <see cref="RoomComfortReportPanel"/> class.
    /// </summary>
    public RoomComfortReportPanel()
    {
        // The panel starts in the missing-comfort state. The field is written directly, so no
        // change notification fires before the first UpdateMonthlyChart.
        _isMissingThermalComfort = true;

        Visualizator = AvaloniaContext.Current.Resolve<IBuildingPerformanceRoomVisualizator>();
        // RoomHandler must be resolved before the two filtered views are built, because they wrap
        // its collections.
        RoomHandler = AvaloniaContext.Current.Resolve<RoomDetectionHandler>();
        Buildings = new FilteredObservableCollectionView<BuildingViewModel>(RoomHandler.Buildings, FilterBuildings);
        Rooms = new FilteredObservableCollectionView<RoomViewModel>(RoomHandler.Rooms, FilterRooms);

        _ = AvaloniaContext.Current.Resolve(out IApplicationState application);
        _ = AvaloniaContext.Current.Resolve(out IBuildingPerformanceEngine engine);
        _ = AvaloniaContext.Current.Resolve(out _sectionToolViewModel);

        // Each handler is held weakly and tied to CurrentModeSubscriptionLifetime; the last lambda
        // is how the handler detaches itself from the engine event.
        engine.AnalysisCompleted += WeakEventHandler.Build(
            (object? _, BuildingPerformanceAnalysisCompletedEventArgs e) => Update(),
            application.CurrentModeSubscriptionLifetime,
            h => engine.AnalysisCompleted -= h);

        engine.AnalysisError += WeakEventHandler.Build(
            (object? _, BuildingPerformanceAnalysisErrorEventArgs e) => Update(),
            application.CurrentModeSubscriptionLifetime,
            h => engine.AnalysisError -= h);

        engine.AnalysisCanceled += WeakEventHandler.Build(
            (object? _, EventArgs e) => Update(),
            application.CurrentModeSubscriptionLifetime,
            h => engine.AnalysisCanceled -= h);

        // Only changes to the section tool's SelectedBuilding property are forwarded to this
        // panel.
        PropertyChangedWeakEventManager.AddHandler(
            _sectionToolViewModel,
            SectionToolSelectedBuildingChanged,
            application.CurrentModeSubscriptionLifetime,
            nameof(_sectionToolViewModel.SelectedBuilding));

        // The XAML binds to the panel's own properties, so DataContext is set before
        // InitializeComponent loads those bindings.
        DataContext = this;
        InitializeComponent();

        // If an analysis has already finished, no completion event will arrive, so the panel fills
        // itself once here.
        if (engine.LastResult != null)
        {
            Update();
        }
    }

    /// <summary>
    /// The chart runs first because it re-filters Rooms against SelectedBuilding, and
    /// CalculateValues then reads the refreshed Rooms view.
    /// </summary>
    private void Update()
    {
        UpdateMonthlyChart();
        CalculateValues();
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == SelectedBuildingProperty)
        {
            Update();
        }
        else if (change.Property == BuildingFilterProperty)
        {
            Buildings.Filter();
        }
    }

    /// <summary>
    /// Updates the monthly comfort chart
    /// </summary>
    private void UpdateMonthlyChart()
    {
        // Invoke blocks until the UI thread has run the method, so a caller on another thread
        // returns only after the chart is updated.
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Invoke(UpdateMonthlyChart);
            return;
        }

        Rooms.Filter();
        // On the invalid-comfort path nothing replaces this cleared collection, so the chart is
        // left empty.
        BarChartYAxis?.Clear();

        IsMissingThermalComfort = !RoomHandler.HasValidThermalComfort;
        if (RoomHandler.HasValidThermalComfort)
        {
            // get comfort per months and total count per monthly
            int[]? values;
            int rooms;
            if (SelectedBuilding is not null)
            {
                // get monthly comfort from selected building.
                values = SelectedBuilding.AnalyzedBuilding?.MonthlyComfortableRoomCount.ToArray();
                // The divisor is every room on every floor of the selected building.
                rooms = SelectedBuilding.Floors.Select(f => f.Rooms.Count).Sum();
            }
            else
            {
                // compute aggregate of all the building if the selected building is null.
                values = new int[Months.Length];
                // With no building selected, the divisor is every detected room and the numerator
                // sums every detected building, so the name filter does not change the
                // percentages.
                rooms = RoomHandler.Rooms.Count;
                // Buildings without an analysis add nothing to any month.
                foreach (BuildingViewModel building in RoomHandler.Buildings)
                {
                    if (building.AnalyzedBuilding != null)
                    {
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] += building.AnalyzedBuilding?.MonthlyComfortableRoomCount[i] ?? 0;
                        }
                    }
                }
            }

            // For example, 6 comfortable rooms in a month out of 8 rooms gives a bar of 75.
            BarChartYAxis = CreateBarChartXAxis(values, rooms);
        }
        else
        {
            // Clear any detection if thermal comfort simulation has invalidated.
            if (Visualizator.ActiveEnergyType is RoomEnergyType.ThermalTransmittance or RoomEnergyType.WindTransmittance or RoomEnergyType.ThermalComfortIndex)
            {
                // Only the three comfort-derived map types are switched off; any other active
                // energy type stays on.
                Visualizator.ActiveEnergyType = null;
            }
        }
    }

    /// <summary>
    /// Each bar is 100.0 * values[i] / rooms, a percentage of rooms that were comfortable in that
    /// month. A null values array gives 0 for all twelve months. Otherwise values needs at least
    /// twelve entries.
    /// </summary>
    private ObservableCollection<BarChartItem> CreateBarChartXAxis(int[]? values, int rooms)
    {
        var items = new ObservableCollection<BarChartItem>();
        for (int i = 0; i < Months.Length; i++)
        {
            items.Add(new BarChartItem { Label = Months[i], Value = values is null ? 0 : 100.0 * values[i] / rooms, });
        }

        return items;
    }

    private bool FilterBuildings(BuildingViewModel building)
    {
        // An empty filter keeps every building; otherwise string.Contains does an ordinal,
        // case-sensitive substring match on DisplayName.
        return string.IsNullOrEmpty(BuildingFilter) || building.DisplayName.Contains(BuildingFilter);
    }

    private bool FilterRooms(RoomViewModel room)
    {
        if (SelectedBuilding is not null)
        {
            // Rooms are matched to the selected building by index, not by reference.
            return room.Room.BuildingIndex == SelectedBuilding.Index;
        }

        return true;
    }

    private void SectionToolSelectedBuildingChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Assigning this property raises OnPropertyChanged, which runs Update.
        SelectedBuilding = _sectionToolViewModel!.SelectedBuilding;
    }

    private void PerformanceMapButton_Clicked(object? sender, RoutedEventArgs e)
    {
        // Each map button carries its RoomEnergyType in Tag; any other sender or tag is ignored.
        if (sender is RadioButton button &&
            button.Tag is RoomEnergyType energyType)
        {
            if (Visualizator.ActiveEnergyType != energyType)
            {
                Visualizator.ActiveEnergyType = energyType;
            }
            else
            {
                // Clicking the active button a second time turns the map off. A radio button does
                // not uncheck itself on a click, so it is unchecked here.
                Visualizator.ActiveEnergyType = null;
                button.IsChecked = false;
            }
        }
    }

    private void BuildingPopup_Closed(object? sender, EventArgs e)
    {
        // Clearing the text means the building list is unfiltered the next time the popup opens.
        BuildingFilter = string.Empty;
    }

    /// <summary>
    /// Calculates yearly and daily hour from the visible rooms.
    /// </summary>
    private void CalculateValues()
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Invoke(CalculateValues);
            return;
        }

        if (!RoomHandler.HasValidThermalComfort)
        {
            // Null values make both displays empty rather than keeping numbers from an earlier
            // analysis.
            Yearly = null;
            LowestComfortHours = null;
            return;
        }

        // The loop works on a snapshot of the currently filtered rooms.
        RoomViewModel[] rooms = Rooms.ToArray();
        double? lowestComfortHours = default;
        int comfortCount = 0;
        int uncomfortCount = 0;
        foreach (RoomViewModel room in rooms)
        {
            // A room without an analysis or annual data is left out of both counts, but it still
            // counts in rooms.Length below.
            double? annualComfortHours = room.AnalyzedRoom?.AnnualComfort?.Comfortable;
            if (annualComfortHours != null)
            {
                double value = annualComfortHours.Value;
                if (lowestComfortHours is null || value < lowestComfortHours.Value)
                {
                    lowestComfortHours = value;
                }

                // A room counts as comfortable when its annual comfortable hours reach
                // ComfortThreshold or more.
                if (value >= ComfortThreshold)
                {
                    comfortCount++;
                }
                else
                {
                    uncomfortCount++;
                }
            }
        }

        // Integer division truncates. For example, 2 comfortable out of 3 rooms gives 66, and the
        // uncomfortable share is then 34. Rooms without data fall into the remainder: with 2
        // comfortable, 1 uncomfortable and 1 without data out of 4, the split is 50 and 50.
        int comfortValue = rooms.Length == 0 ? 0 : 100 * comfortCount / rooms.Length;
        LowestComfortHours = lowestComfortHours;
        Yearly = new YearlyOverview(comfortCount, comfortValue, uncomfortCount, 100 - comfortValue);
    }

    /// <summary>
    /// Every text change gives focus back to the search box that raised it.
    /// </summary>
    private void OnSearchTextChanged(object? sender, TextChangedEventArgs e)
    {
        (sender as Eltador.AvaloniaTheme.SearchBox)?.Focus();
    }
}
