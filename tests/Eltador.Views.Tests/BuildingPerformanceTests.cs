using System.Collections.Immutable;
using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Eltador.BuildingPerformance;
using Eltador.BuildingPerformance.StandIn;
using Eltador.Cad.RenderingSync;
using Eltador.EltadorSettings.Localization;
using Eltador.Renderer;
using Eltador.SiteContext.Geocoding;
using Eltador.ViewModels;
using Eltador.ViewModels.BuildingPerformance;
using Eltador.ViewModels.Renderer;
using Eltador.Views.BuildingPerformance;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The building-performance mode: its panel, the energy dashboard and the section tool.</summary>
public class BuildingPerformanceTests
{
    [AvaloniaFact]
    public async Task TheDashboardShowsTheAnalysisAndColoursTheRoomsByTheChosenValue()
    {
        await using var views = await StartAsync();
        var engine = views.Container.Resolve<BuildingPerformanceEngine>();
        var dashboard = views.Container.Resolve<DashboardView>();
        var window = new Window { Content = dashboard };
        window.Show();
        engine.Complete(Detection, Result);
        await WaitFor(() => !dashboard.FindControl<RadioButton>("AnnualEnergyCoolingButton")!.IsEnabled);
        Assert.True(dashboard.FindControl<RadioButton>("PeakLoadsHeatingButton")!.IsEffectivelyEnabled);

        var viewModel = (DashboardViewModel)dashboard.DataContext!;
        Assert.Equal(200, viewModel.EnergyUseIntensity);
        Assert.Equal("High", viewModel.EnergyUseIntensityLevel);
        Assert.Equal(0.5, viewModel.EnergyEndUse[0].Percentage);

        var heating = dashboard.FindControl<RadioButton>("AnnualEnergyHeatingButton")!;
        heating.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
        Assert.Equal(RoomEnergyType.AnnualHeating, viewModel.Visualizator.ActiveEnergyType);
        heating.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
        Assert.Null(viewModel.Visualizator.ActiveEnergyType);
        window.Close();
    }

    [AvaloniaFact]
    public async Task TheNKeyOpensThePanelAndTheStandInEngineReportsItCouldNotAnalyse()
    {
        await using var views = await StartAsync();
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.N });
        await WaitFor(() => window.SidePanel is BuildingPerformancePanel);
        Assert.Equal(GuiMode.BuildingPerformance, views.Container.Resolve<IApplicationState>().GuiMode);

        var engine = views.Container.Resolve<BuildingPerformanceEngine>();
        var errors = 0;
        engine.AnalysisError += (_, _) => errors++;
        var settings = new Eltador.BuildingPerformance.BuildingPerformanceSettings(new Eltador.SiteContext.GeoLocationAddress(new Eltador.SiteContext.GeoLocation(48.2m, 16.4m), null), BuildingType.Office, 1990, null);
        engine.StartAnalysis(settings);
        Assert.Equal(1, errors);
        Assert.Same(settings, Assert.Single(engine.Requests));
        Assert.Null(engine.LastResult);
        var toast = await WaitForWindow<ToastOverlayWindow>();
        Assert.Same(window, toast.OwnerWindow);

        // Detected rooms bring the section tool over the renderer; leaving the mode closes it.
        engine.Complete(Detection, Result);
        var section = await WaitForWindow<SectionToolWindow>();
        Assert.Same(window, section.OwnerWindow);
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.Escape });
        await WaitFor(() => window.SidePanel is null && !section.IsVisible);
    }

    [AvaloniaFact]
    public async Task TheSectionToolStepsThroughTheFloorsOfTheBuilding()
    {
        await using var views = await StartAsync();
        views.Container.Resolve<BuildingPerformanceEngine>().Complete(Detection, Result);
        var section = views.Container.Resolve<SectionToolWindowViewModel>();
        Assert.False(section.CanSelectBuilding);
        var building = section.SelectedBuilding!;
        section.SelectedFloor = building.Floors[0];

        Assert.Equal(1, building.Floors[1].Floor.Level);
        section.ClearSelection();
        Assert.Null(section.SelectedFloor);
    }

    [AvaloniaFact]
    public async Task TheDetailedReportIsASpreadsheetOfTheOverviewTheBuildingByMonthAndTheRooms()
    {
        var path = await ExportAsync(ReportType.Detailed, "xlsx");

        using var workbook = new ClosedXML.Excel.XLWorkbook(path);
        Assert.Equal(3, workbook.Worksheets.Count);
        var cells = workbook.Worksheets.SelectMany(w => w.CellsUsed()).Select(c => c.GetString()).ToList();
        Assert.Contains(cells, c => c.Contains("Vienna"));
        Assert.Contains("r1", cells);
        File.Delete(path);
    }

    [AvaloniaFact]
    public async Task TheSummaryReportIsAPdfWithTheDashboardAndComfortSnapshots()
    {
        var path = await ExportAsync(ReportType.Summary, "pdf");

        var text = System.Text.Encoding.Latin1.GetString(File.ReadAllBytes(path));
        Assert.StartsWith("%PDF", text);
        Assert.True(System.Text.RegularExpressions.Regex.Matches(text, @"/Type\s*/Page\b").Count >= 4);
        File.Delete(path);
    }

    /// <summary>Exports the report of an analysed two-room office in Vienna and gives the file's path.</summary>
    private static async Task<string> ExportAsync(ReportType type, string extension)
    {
        var document = FakeCad.Create<Eltador.Cad.Documents.ICadDocument>(new() { ["Name"] = "House" });
        var reports = FakeCad.Create<IBuildingPerformanceReportGenerator>(new()
        {
            ["ReportDetailedAsync"] = Task.FromResult(Detailed),
            ["ReportSummaryAsync"] = Task.FromResult(new SummaryReport(Detailed.Overview, Detailed.Model.Monthly[0])),
        });
        await using var views = await StartAsync(builder =>
        {
            builder.RegisterInstance(reports).As<IBuildingPerformanceReportGenerator>();
            builder.RegisterInstance(FakeCad.Create<IThumbnailCreator>(new() { ["CreateViewportScreenshotAsync"] = Task.FromResult(Png) })).As<IThumbnailCreator>();
            builder.RegisterInstance(FakeCad.Create<IRendererActiveDocumentObserver>(new() { ["Source"] = document })).As<IRendererActiveDocumentObserver>();
        }, document);
        views.Container.Resolve<BuildingPerformanceEngine>().Complete(Detection, Result);
        views.Container.Resolve<IBuildingPerformanceStorage>().BuildingPerformanceData.Store(document, new BuildingPerformanceData(
            new Eltador.SiteContext.GeoLocationAddress(new Eltador.SiteContext.GeoLocation(48.2m, 16.4m), new GeocodingAddress("Vienna", null, null, "Austria")),
            BuildingType.Office, 1990, null));
        var path = Path.Combine(Path.GetTempPath(), $"report-{Guid.NewGuid():N}.{extension}");

        var service = views.Container.Resolve<IReportExportService>();
        await service.ExportAsync(new ReportExportSettings { ReportType = type, UnitSystem = UnitSystem.Metric, FilePath = path },
            views.Container.Resolve<RoomDetectionHandler>(), new Eltador.Progress.ProgressInfo(), CancellationToken.None);
        return path;
    }

    private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGP4z8DwHwAFAAH/iZk9HQAAAABJRU5ErkJggg==");

    private static readonly RoomAssumptions Assumptions = new("Office hours", 21, 0.2, "Office hours", 24, 0.2, 1, "Office", 10, "Office", 0.1, 75, 55, "Office", 15, 0, "Office", 0.5, "Always");

    private static readonly DetailedReport Detailed = new(
        new ReportOverview(DateTime.UtcNow, BuildingType.Office, 1990, null, 100, 300, 1, 2, 20, 120),
        new DetailedModelReport(new ModelAssumptions(ClimateZone.Cool, ["ASHRAE 90.1"], 1.4, 0.3, 0.2),
            [.. Enumerable.Range(0, 12).Select(m => new ModelPeriodReport(20, 2000, 12, 0, 1000, 0, 500, 300, 200, 10))]),
        [new RoomReport("r1", "0", 0, RoomType.PrivateOffice, 50, Assumptions, [.. Enumerable.Range(0, 12).Select(m => new RoomMonthlyReport(6, 0, 500, 0, 1, 1, new ThermalComfort(0.9, 0.05, 0.05)))])]);


    private static readonly BuildingPerformanceRoomDetection Detection = new(
        [new DetectedBuilding(0, "", [new DetectedFloor(0, 0), new DetectedFloor(1, 3)])],
        [Room("r1", 0), Room("r2", 1)]);

    private static readonly BuildingPerformanceAnalysisResult Result = new(
        [Analyzed("r1"), Analyzed("r2")],
        [new AnalyzedBuilding(0, [.. Enumerable.Repeat(2, 12)])],
        new AnalyzedModel(100, 10000, 0, 5000, 3000, 2000, 12, 0, 0));

    private static DetectedRoom Room(string id, int level) =>
        new(id, id, 0, level, 50, 150, RoomType.PrivateOffice, new RoomGeometry(new RoomMesh([], []), new RoomTransformation([0, 0, 0], [1, 0, 0, 0, 1, 0, 0, 0, 1])));

    private static AnalyzedRoom Analyzed(string id) =>
        new(id, 100, 0, 12, 0, 1, 1, new ThermalComfort(0.9, 0.05, 0.05), null, null, [.. Enumerable.Repeat(new ThermalComfort(0.9, 0.05, 0.05), 12)]);
}
