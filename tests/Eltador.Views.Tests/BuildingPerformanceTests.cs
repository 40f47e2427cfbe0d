/*
 * Headless Avalonia tests of the building-performance mode, each started through
 * TestViews.StartAsync, which is statically imported. Most of them pass through Analyse, which
 * puts a two-room world into the renderer scene and then starts the engine on it. The scene's flat
 * world has to be set before StartAnalysis, because the engine detects rooms from it. ExportAsync
 * builds its own container around a document named "House", analyses the rooms, stores the
 * project's location and year for that document, and writes a report to a new temporary file.
 * Callers read that file and delete it themselves.
 */
using System.Collections.Immutable;
using Autofac;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Eltador.BuildingPerformance;
using Eltador.BuildingPerformance.StandIn;
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.FlatWorld;
using Eltador.Cad.RenderingSync;
using Eltador.EltadorSettings.Localization;
using Eltador.Renderer;
using Eltador.SiteContext.Geocoding;
using Eltador.ViewModels;
using Eltador.ViewModels.BuildingPerformance;
using Eltador.ViewModels.Renderer;
using Eltador.Views.BuildingPerformance;
using GlmSharp;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The building-performance mode: its panel and licence page, the energy dashboard, the room grid's filters and room types, the section tool and the reports.</summary>
public class BuildingPerformanceTests
{
    /// <summary>
    /// Clicking the heating button once selects annual heating as the value the rooms are coloured
    /// by, and a second click clears it. The test checks this toggle before any analysis and again
    /// once rooms exist. It also checks end-use and comfort figures worked out by hand for the two
    /// 50 m² rooms.
    /// </summary>
    [AvaloniaFact]
    public async Task TheDashboardShowsTheAnalysisAndColoursTheRoomsByTheChosenValue()
    {
        await using var views = await StartAsync();
        var engine = views.Container.Resolve<BuildingPerformanceEngine>();
        var dashboard = views.Container.Resolve<DashboardView>();
        var window = new Window { Content = dashboard };
        window.Show();
        var viewModel = (DashboardViewModel)dashboard.DataContext!;
        // Before any analysis there are no rooms; choosing a value to colour by still takes.
        var heating = dashboard.FindControl<RadioButton>("AnnualEnergyHeatingButton")!;
        heating.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
        Assert.Equal(RoomEnergyType.AnnualHeating, viewModel.Visualizator.ActiveEnergyType);
        // This second click clears the choice before analysing, so the first click at the end has
        // to select it again from nothing.
        heating.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
        Analyse(views);
        await WaitFor(() => viewModel.HasResult);

        // Two 50 m² offices: lighting 10 W/m² and equipment 12 W/m² for 10 h a day, hot water 3 kWh/m² a year.
        Assert.Equal([300, 3650, 4380], viewModel.EnergyEndUse.Skip(2).Select(e => Math.Round(e.Value, 6)));
        // The intensity is the total divided by the 100 m² of floor in both rooms, compared to six
        // places.
        Assert.Equal(viewModel.TotalEnergy!.Value / 100, viewModel.EnergyUseIntensity!.Value, 6);
        Assert.Equal("High", viewModel.EnergyUseIntensityLevel);
        Assert.True(viewModel.AnnualHeating > 0 && viewModel.AnnualCooling > 0 && viewModel.HeatingPeakLoad > 0);

        // January (1.4 °C outside): free-running at about 7 °C, under the comfort band (19.3 ± 3 °C); April (13.2 °C):
        // about 23.5 °C, in the band (23.2 ± 3 °C).
        var result = engine.LastResult!.Value;
        // Index 0 of the monthly arrays is January and index 3 is April. One room too cold and
        // none comfortable in January, then both comfortable in April, match the temperatures in
        // the comment above.
        Assert.Equal(1, result.Rooms[0].MonthlyComfort[0].TooCold);
        Assert.Equal(0, result.Buildings[0].MonthlyComfortableRoomCount[0]);
        Assert.Equal(2, result.Buildings[0].MonthlyComfortableRoomCount[3]);

        // The lower room as storage: lighting 5 W/m² and equipment 1 W/m² for 12 h a day.
        Analyse(views, ("2", RoomType.Storage));
        // Lighting is 10 × 50 × 10 × 365 / 1000 = 1825 for the office plus 5 × 50 × 12 × 365 /
        // 1000 = 1095 for the storage room. Equipment is 2190 plus 1 × 50 × 12 × 365 / 1000 = 219.
        Assert.Equal(1825 + 1095, viewModel.EnergyEndUse[3].Value, 6);
        Assert.Equal(2190 + 219, viewModel.EnergyEndUse[4].Value, 6);

        heating.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
        Assert.Equal(RoomEnergyType.AnnualHeating, viewModel.Visualizator.ActiveEnergyType);
        heating.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
        Assert.Null(viewModel.Visualizator.ActiveEnergyType);
        window.Close();
    }

    /// <summary>
    /// The N key on the renderer surface switches to building-performance mode. The licence service
    /// registered by StartAsync refuses, so the panel shows its licence page. Starting an analysis
    /// with no rooms in the scene raises exactly one error and shows a toast, while detected rooms
    /// open the section tool.
    /// </summary>
    [AvaloniaFact]
    public async Task TheNKeyOpensThePanelOnItsLicencePageAndAModelWithoutRoomsGivesAnAnalysisError()
    {
        await using var views = await StartAsync();
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.N });
        await WaitFor(() => window.SidePanel is BuildingPerformancePanel);
        Assert.Equal(GuiMode.BuildingPerformance, views.Container.Resolve<IApplicationState>().GuiMode);

        // The licence stand-in refuses: the panel shows its licence page instead of its tabs.
        var panel = (BuildingPerformancePanel)window.SidePanel!;
        var viewModel = (BuildingPerformancePanelViewModel)panel.DataContext!;
        // Awaiting the licence task first means the check has finished before the error is polled
        // for.
        await viewModel.LicenseTask;
        await WaitFor(() => viewModel.LicenseError == Eltador.License.Services.ChaosLicenseError.NoValidLicense);
        Assert.False(panel.FindControl<TabControl>("ContentTabControl")!.IsVisible);
        // The text block must be effectively visible and attached to a visual root, so a copy
        // sitting in a hidden or detached template does not count.
        await WaitFor(() => panel.GetLogicalDescendants().OfType<TextBlock>()
            .Any(t => t.Text == Localization.Licensing.EltadorImpact_InvalidLicense_Error && t.IsEffectivelyVisible && t.GetVisualRoot() is not null));

        var engine = views.Container.Resolve<BuildingPerformanceEngine>();
        var errors = 0;
        engine.AnalysisError += (_, _) => errors++;
        // The location has no geocoded address, and no world has been handed to the scene yet, so
        // room detection finds nothing.
        var settings = new Eltador.BuildingPerformance.BuildingPerformanceSettings(new Eltador.SiteContext.GeoLocationAddress(new Eltador.SiteContext.GeoLocation(48.2m, 16.4m), null), BuildingType.Office, 1990, null);
        engine.StartAnalysis(settings);
        // The error is counted right after StartAnalysis returns, so the test requires it to be
        // raised during that call. The request is still recorded, but no result is kept.
        Assert.Equal(1, errors);
        Assert.Same(settings, Assert.Single(engine.Requests));
        Assert.Null(engine.LastResult);
        var toast = await WaitForWindow<ToastOverlayWindow>();
        // The toast belongs to the renderer window, not to the panel.
        Assert.Same(window, toast.OwnerWindow);

        // Detected rooms bring the section tool over the renderer; leaving the mode closes it.
        Analyse(views);
        var section = await WaitForWindow<SectionToolWindow>();
        Assert.Same(window, section.OwnerWindow);
        // Escape leaves the mode, which removes the side panel and hides the section tool
        // together.
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.Escape });
        await WaitFor(() => window.SidePanel is null && !section.IsVisible);
    }

    /// <summary>
    /// Types a city into the onboarding's location search and clicks the first suggestion with real
    /// pointer input. The session manager is swapped for MaterialsTests.ValidSessions, registered
    /// as a single instance.
    /// </summary>
    [AvaloniaFact]
    public async Task APlaceSuggestionClickedInTheOnboardingBecomesTheProjectsLocation()
    {
        await using var views = await StartAsync(b => b.RegisterType<MaterialsTests.ValidSessions>().As<Eltador.License.Services.IChaosSessionManager>().SingleInstance());
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        await window.SwitchGuiModeAsync(GuiMode.BuildingPerformance);
        LocationSearchBox? search = null;
        // The lambda assigns the first effectively visible search box as it polls, so `search` is
        // set when the wait ends.
        await WaitFor(() => (search = window.GetVisualDescendants().OfType<LocationSearchBox>().FirstOrDefault(s => s.IsEffectivelyVisible)) is not null);
        var box = search!.FindControl<Eltador.AvaloniaTheme.SearchBox>("LocationSearch")!;
        box.Focus();
        window.KeyTextInput("Vienna");
        ListBoxItem? suggestion = null;
        // Suggestions appear only after the typed text has been searched, so the wait lasts until
        // the first item is effectively visible.
        await WaitFor(() => (suggestion = search.FindControl<ListBox>("LocationSearchResults")!.GetVisualDescendants().OfType<ListBoxItem>().FirstOrDefault()) is { IsEffectivelyVisible: true });

        // The suggestion list lives in a popup, which is its own TopLevel, so pointer input must
        // go to the popup and not to the window.
        var popup = (TopLevel)suggestion!.GetVisualRoot()!;
        // This gives a point 10 px in from the item's left edge at half its height, translated
        // into popup coordinates. It is recomputed on each call because layout can still move the
        // item.
        Avalonia.Point OnSuggestion() => Avalonia.VisualExtensions.TranslatePoint(suggestion, new Avalonia.Point(10, suggestion.Bounds.Height / 2), popup)!.Value;
        // Waits until hit-testing at that point finds the suggestion, so the press is not lost to
        // another element or to a popup that has not finished layout.
        await WaitForHit(popup, OnSuggestion, suggestion);
        var point = OnSuggestion();
        popup.MouseMove(point);
        popup.MouseDown(point, MouseButton.Left);
        popup.MouseUp(point, MouseButton.Left);

        var settings = views.Container.Resolve<BuildingPerformanceSettingsViewModel>();
        await WaitFor(() => settings.Location is not null);
        Assert.Equal("Vienna", settings.Location!.Address!.City);
    }

    /// <summary>
    /// After analysis the section tool holds the single building. Its floors are ordered from the
    /// ground up, and clearing the selection drops the chosen floor.
    /// </summary>
    [AvaloniaFact]
    public async Task TheSectionToolStepsThroughTheFloorsOfTheBuilding()
    {
        await using var views = await StartAsync();
        Analyse(views);
        var section = views.Container.Resolve<SectionToolWindowViewModel>();
        // There is only one building, so there is nothing to choose between.
        Assert.False(section.CanSelectBuilding);
        var building = section.SelectedBuilding!;
        section.SelectedFloor = building.Floors[0];

        // The room raised by 3 m forms the second floor, which has level 1.
        Assert.Equal(1, building.Floors[1].Floor.Level);
        section.ClearSelection();
        Assert.Null(section.SelectedFloor);
    }

    /// <summary>
    /// The detailed report is an xlsx workbook with three sheets. Cell texts from every sheet are
    /// pooled and searched for the city, the room count, the floor area and one monthly lighting
    /// figure.
    /// </summary>
    [AvaloniaFact]
    public async Task TheDetailedReportIsASpreadsheetOfTheOverviewTheBuildingByMonthAndTheRooms()
    {
        var path = await ExportAsync(ReportType.Detailed, "xlsx");

        using var workbook = new ClosedXML.Excel.XLWorkbook(path);
        Assert.Equal(3, workbook.Worksheets.Count);
        var cells = workbook.Worksheets.SelectMany(w => w.CellsUsed()).Select(c => c.GetString()).ToList();
        Assert.Contains(cells, c => c.Contains("Vienna"));
        Assert.Contains("2", cells);
        Assert.Contains("100", cells);
        Assert.Contains("310", cells); // January lighting: 10 W/m² x 100 m² x 10 h x 31 days
        File.Delete(path);
    }

    [AvaloniaFact]
    public async Task TheSummaryReportIsAPdfWithTheDashboardAndComfortSnapshots()
    {
        // The summary report must be a PDF with at least four pages whose drawn text includes the
        // city, the year, the area and the room count.
        var path = await ExportAsync(ReportType.Summary, "pdf");

        // Latin1 turns each byte into exactly one character, so the raw PDF, binary streams
        // included, can be searched as text without decoding errors.
        var text = System.Text.Encoding.Latin1.GetString(File.ReadAllBytes(path));
        Assert.StartsWith("%PDF", text);
        // Each page object carries /Type /Page. The \b keeps the /Pages tree node from being
        // counted.
        Assert.True(System.Text.RegularExpressions.Regex.Matches(text, @"/Type\s*/Page\b").Count >= 4);
        using (var pdf = PdfSharp.Pdf.IO.PdfReader.Open(path, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
        {
            // This collects the string operands of every content operator on every page, which are
            // the text strings the pages draw.
            var texts = pdf.Pages.Cast<PdfSharp.Pdf.PdfPage>().SelectMany(p => PdfSharp.Pdf.Content.ContentReader.ReadContent(p).OfType<PdfSharp.Pdf.Content.Objects.COperator>())
                .SelectMany(o => o.Operands.OfType<PdfSharp.Pdf.Content.Objects.CString>()).Select(c => c.Value).ToList();
            // ExportAsync names the document "House", and the report title starts with that name.
            Assert.StartsWith("House", pdf.Info.Title);
            // Only the expected strings have to appear among the drawn texts, and extra text is
            // allowed.
            Assert.Subset(texts.ToHashSet(), new HashSet<string> { "Vienna", "1990", "100 m²", "2" });
        }
        File.Delete(path);
    }

    /// <summary>
    /// Filters narrow the room grid by name or by room type. Selecting every room and assigning a
    /// type in one step changes them all.
    /// </summary>
    [AvaloniaFact]
    public async Task FiltersAndBulkRoomTypeAssignmentChangeTheRoomGrid()
    {
        await using var views = await StartAsync();
        Analyse(views);
        var viewModel = views.Container.Resolve<ThermalComfortPanelViewModel>();
        await WaitFor(() => viewModel.RoomsData.Count == 2);

        // The detached room list: a room's row shows its name and the share of the year it is comfortable in, in whole percent.
        var window = views.Container.Resolve<RoomListWindow>();
        window.Show();
        // The detached list shows each room's yearly comfortable share as a whole percent, so 21%
        // must appear on a visible row.
        await WaitFor(() => window.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == "21%" && t.IsEffectivelyVisible));
        Assert.Contains(window.GetVisualDescendants().OfType<TextBox>(), t => t.Text == "Room 2" && t.IsEffectivelyVisible);
        window.Close();

        // Filtering by the second room's name leaves exactly that one row.
        viewModel.MainFilter = viewModel.RoomsData[1].Name;
        Assert.Equal(viewModel.MainFilter, Assert.Single(viewModel.RoomsData).Name);
        viewModel.ClearFiltersCommand.Execute(null);
        var storage = viewModel.RoomTypes.Single(t => t.RoomType == RoomType.Storage);
        storage.IsChecked = true;
        // Both rooms are offices, so a storage-only filter hides every row and marks the grid as
        // filtered.
        Assert.Empty(viewModel.RoomsData);
        Assert.True(viewModel.IsFiltered);

        storage.IsChecked = false;
        viewModel.SelectDeselectAllRooms = true;
        viewModel.BulkRoomType = RoomType.Storage;
        // With every room selected and the filter off, storage is assigned to both rooms at once.
        viewModel.AssignRoomTypeCommand.Execute(null);
        // Assigning clears the selection.
        Assert.Equal(0, viewModel.SelectedRoomCount);
        // The same storage filter now keeps both rows, which shows the assignment reached the
        // grid's data.
        storage.IsChecked = true;
        Assert.Equal(2, viewModel.RoomsData.Count);
        Assert.All(viewModel.RoomsData, r => Assert.Equal(RoomType.Storage, r.Type));
    }

    /// <summary>Exports the report of an analysed two-room office in Vienna and gives the file's path.</summary>
    private static async Task<string> ExportAsync(ReportType type, string extension)
    {
        // The name "House" becomes the start of the PDF title.
        var document = FakeCad.Create<Eltador.Cad.Documents.ICadDocument>(new() { ["Name"] = "House" });
        await using var views = await StartAsync(builder =>
        {
            // Every viewport screenshot the report asks for returns the Png bytes below.
            builder.RegisterInstance(FakeCad.Create<IThumbnailCreator>(new() { ["CreateViewportScreenshotAsync"] = Task.FromResult(Png) })).As<IThumbnailCreator>();
            // The observer reports this document as active, so the report reads its stored data.
            builder.RegisterInstance(FakeCad.Create<IRendererActiveDocumentObserver>(new() { ["Source"] = document })).As<IRendererActiveDocumentObserver>();
        }, document);
        Analyse(views);
        // Storing Vienna and 1990 against the document gives the reports the location and year
        // that the tests search for.
        views.Container.Resolve<IBuildingPerformanceStorage>().BuildingPerformanceData.Store(document, new BuildingPerformanceData(Vienna, BuildingType.Office, 1990, null));
        // A new Guid in "N" format, 32 hex digits without hyphens, keeps parallel exports from
        // sharing a file.
        var path = Path.Combine(Path.GetTempPath(), $"report-{Guid.NewGuid():N}.{extension}");

        var service = views.Container.Resolve<IReportExportService>();
        // The room detection handler comes from the same container that ran the analysis, so the
        // report sees its rooms.
        await service.ExportAsync(new ReportExportSettings { ReportType = type, UnitSystem = UnitSystem.Metric, FilePath = path },
            views.Container.Resolve<RoomDetectionHandler>(), new Eltador.Progress.ProgressInfo(), CancellationToken.None);
        return path;
    }

    /// <summary>
    /// Image bytes used as the result of every viewport screenshot in ExportAsync.
    /// </summary>
    private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGP4z8DwHwAFAAH/iZk9HQAAAABJRU5ErkJggg==");

    /// <summary>
    /// A location with a geocoded address whose city is "Vienna" and country "Austria". Analyse and
    /// ExportAsync both use it.
    /// </summary>
    private static readonly Eltador.SiteContext.GeoLocationAddress Vienna =
        new(new Eltador.SiteContext.GeoLocation(48.2m, 16.4m), new GeocodingAddress("Vienna", null, null, "Austria"));

    /// <summary>Hands the renderer a world of two 10 m x 3 m x 5 m rooms, one over the other (flat ids 2 and 3), and
    /// analyses it as an office of 1990 in Vienna with the room types given.</summary>
    internal static void Analyse(TestViews views, params (string Id, RoomType Type)[] types)
    {
        // Each instance and its definition share one id. Both visibility flags are set, because
        // hidden geometry would not count.
        static ExportedModelInstance Instance(string id, ExportedModelContent? content, dmat4 transformation, params ExportedModelInstance[] children) =>
            new() { Id = new(id), IsVisible = true, IsLayerVisible = true, Transformation = transformation, Definition = new() { Id = new(id), Content = content, SubInstances = children } };
        // A room is one face from (0,0,0) to (10,3,5), moved up along y by its elevation. It is 3
        // m high with a 10 × 5 = 50 m² floor, so the room at 3 sits directly on the one at 0.
        static ExportedModelInstance Room(double elevation) => Instance($"room {elevation}",
            new ExportedGeometry { Faces = [new ExportedFace { Points = [new vec3(0, 0, 0), new vec3(10, 3, 5)], IsVisible = true, IsLayerVisible = true }] },
            dmat4.Translate(new dvec3(0, elevation, 0)));

        // The world must be set before StartAnalysis, because the engine detects rooms from this
        // handle.
        views.Container.Resolve<EltadorScene>().FlatWorldHandle = new FlatWorldHandle(
            new ExportedWorld { Geometry = Instance("root", null, dmat4.Identity, Room(0), Room(3)) }, new FlatWorldContext());
        // The room types are keyed by flat id. Giving none produces an empty map, so every room
        // keeps the default type, and a repeated id would make ToImmutableDictionary throw.
        views.Container.Resolve<BuildingPerformanceEngine>().StartAnalysis(
            new Eltador.BuildingPerformance.BuildingPerformanceSettings(Vienna, BuildingType.Office, 1990, null, types.ToImmutableDictionary(t => t.Id, t => t.Type)));
    }
}
