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
        await using var views = await StartAsync(RegisterOutside);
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
        await using var views = await StartAsync(RegisterOutside);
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
    }

    [AvaloniaFact]
    public async Task TheSectionToolStepsThroughTheFloorsOfTheBuilding()
    {
        await using var views = await StartAsync(RegisterOutside);
        views.Container.Resolve<BuildingPerformanceEngine>().Complete(Detection, Result);
        var section = views.Container.Resolve<SectionToolWindowViewModel>();
        Assert.False(section.CanSelectBuilding);
        var building = section.SelectedBuilding!;
        section.SelectedFloor = building.Floors[0];

        Assert.Equal(1, building.Floors[1].Floor.Level);
        section.ClearSelection();
        Assert.Null(section.SelectedFloor);
    }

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

    /// <summary>The outside services the panel takes that other parts of the build provide.</summary>
    private static void RegisterOutside(ContainerBuilder builder)
    {
        builder.RegisterInstance(FakeCad.Create<IGeocodingService>()).As<IGeocodingService>().IfNotRegistered(typeof(IGeocodingService));
        builder.RegisterInstance(FakeCad.Create<ILanguagesProvider>(new() { ["ActiveLanguage"] = System.Globalization.CultureInfo.InvariantCulture })).As<ILanguagesProvider>().IfNotRegistered(typeof(ILanguagesProvider));
        builder.RegisterInstance(FakeCad.Create<IThumbnailCreator>()).As<IThumbnailCreator>().IfNotRegistered(typeof(IThumbnailCreator));
        builder.RegisterInstance(FakeCad.Create<IRendererActiveDocumentObserver>()).As<IRendererActiveDocumentObserver>().IfNotRegistered(typeof(IRendererActiveDocumentObserver));
    }
}
