using System.Globalization;
using Autofac;
using Avalonia;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.Cad.FlatWorld;
using Eltador.Cad.RenderingSync;
using Eltador.Cad.Views;
using Eltador.AvaloniaTheme;
using Eltador.EltadorSettings;
using Eltador.License;
using Eltador.Renderer;
using Eltador.RendererApi.StandIn;
using Eltador.VideoRecording;
using Eltador.ViewModels;
using Eltador.ViewModels.Presets;
using Eltador.ViewModels.Renderer;
using Eltador.ViewModels.WorldTransfer;
using Eltador.Views.Settings.Presets;
using Eltador.Views.Settings.Visual;
using Eltador.Views.ValueConverter;
using Eltador.Views.VideoRecording;
using Eltador.Views.ViewManagement;
using Eltador.ViewModels.ViewManagement;
using ViewProperty = Eltador.Cad.Views.ViewProperty;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>Issue 21's tests the other files leave out: the PNG sequence export, the preset file, the converters.</summary>
public sealed class Issue21Tests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("issue21-tests").FullName;

    private readonly ICadDocument _document = FakeCad.Create<ICadDocument>(new()
    {
        ["Name"] = "House", ["IsClosed"] = false, ["IsAccessible"] = true, ["SupportsEmbeddedData"] = true,
    });

    [Fact]
    public async Task TwoFramesAreExportedAsAPngSequenceBehindTheGate()
    {
        var instance = new EltadorInstance();
        instance.Start();
        instance.Capture.FramesPerSecond = 2;
        var editor = new VideoPathEditor();
        var observer = FakeCad.Create<IRendererActiveDocumentObserver>(new() { ["Source"] = _document });
        var captureState = new VideoCaptureState(instance, new ApiCaptureState(), FakeCad.Create<ICadDocuments>(), observer, editor);
        editor.InsertKeyframe(0);
        editor.InsertKeyframe(1);
        var videoLicence = FakeCad.Create<ILicenseLogic>(new() { ["IsFeatureVideoAvailable"] = true });
        var liveUpdates = new LiveUpdatesState();
        var applicationState = new ApplicationState(new ContainerBuilder().Build());
        await applicationState.TryEnterGuiModeAsync(GuiMode.Main);
        var exporter = new VideoExporter(instance, videoLicence, captureState, applicationState, new ViewModels.ProjectSettings(), liveUpdates);
        Assert.True(exporter.CanExport());

        var file = Path.Combine(_folder, "movie.png");
        await exporter.ExportVideoAsync(file, new Progress.ProgressInfo());

        Assert.Equal(["movie_00000.png", "movie_00001.png"], Directory.GetFiles(_folder).Select(Path.GetFileName).Order());
        Assert.All(Directory.GetFiles(_folder), f => Assert.Equal(0x89, File.ReadAllBytes(f)[0]));
        Assert.False(liveUpdates.IsBlocked);
        Assert.True(captureState.IsAvailable);
    }

    [AvaloniaFact]
    public async Task APresetSavedToAFileIsImportedBack()
    {
        await using var views = await TestViews.StartAsync(b =>
        {
            b.RegisterInstance(FakeCad.Create<ICadEmbeddedData>(new() { ["VisualSettingPresets"] = new SiteContextTests.MemoryStore() })).As<ICadEmbeddedData>();
            b.Register(_ => new SettingsDataProvider(Path.Combine(_folder, "settings.json"))).AsSelf().As<ISettingsDataProvider>().SingleInstance();
        }, _document);
        var window = views.Container.Resolve<VisualSettingsWindow>();
        window.Show();
        var presets = (PresetsPanelViewModel)window.GetLogicalDescendants().OfType<PresetsPanel>().First().DataContext!;
        var data = views.Container.Resolve<ISettingsDataProvider>().CurrentSettingsData;
        data.SetValue<Setting.FieldOfView, double>(90);
        await presets.CreateNewPresetAsync("Wide");
        var file = Path.Combine(_folder, "Wide" + PresetsPanelViewModel.PresetExtension);

        await presets.SavePresetToFileAsync(presets.SelectedPreset!.Id, file);
        data.SetValue<Setting.FieldOfView, double>(30);
        await presets.DeletePresetAsync(presets.SelectedPreset!.Id);
        await presets.ImportPresetAsync(file);

        var imported = presets.Presets.Last();
        Assert.Equal("Wide", imported.Name);
        presets.SelectedPreset = imported;
        await presets.UpdateActivePresetAsync();
        Assert.Equal(90, data.GetValue<Setting.FieldOfView, double>());
    }

    [Fact]
    public void TheConvertersHoldAtTheirEdgeValues()
    {
        var culture = CultureInfo.InvariantCulture;
        var scaled = ScaledNumberConverter.Instance;
        Assert.Equal("999", scaled.Convert(999d, typeof(string), null, culture));
        Assert.Equal("1k", scaled.Convert(1000d, typeof(string), null, culture));
        Assert.Equal("-2k", scaled.Convert(-1500d, typeof(string), null, culture));
        Assert.Equal("1T", scaled.Convert(1e12, typeof(string), null, culture));
        Assert.Equal(2000d, scaled.ConvertBack("2K", typeof(double), null, culture));
        Assert.Null(scaled.ConvertBack("many", typeof(double), null, culture));

        Assert.Equal(AvaloniaProperty.UnsetValue, FactorConverter.Instance.Convert(null, typeof(double), 2d, culture));
        Assert.Equal(5d, FactorConverter.Instance.Convert(5, typeof(double), null, culture));
        Assert.Equal(double.PositiveInfinity, FactorConverter.Instance.ConvertBack(1d, typeof(double), 0d, culture));
        Assert.Equal(AvaloniaProperty.UnsetValue, FactorConverter.Instance.ConvertBack(1d, typeof(int), 2d, culture));

        Assert.Equal(1, PlusOneConverter.Instance.Convert(0, typeof(int), null, culture));
        Assert.Equal(0, PlusOneConverter.Instance.ConvertBack(1, typeof(int), null, culture));
        Assert.Equal(180d, (double)RadToDegreeConverter.Instance.Convert(Math.PI, typeof(double), null, culture), 9);
        Assert.Equal(AvaloniaProperty.UnsetValue, RadToDegreeConverter.Instance.Convert(null, typeof(double), null, culture));
        Assert.Equal(string.Empty, ScreenshotResolutuionConverter.Instance.Convert((BasicTypes.ScreenshotResolution)99, typeof(string), null, culture));
    }

    public void Dispose() => Directory.Delete(_folder, true);
}
