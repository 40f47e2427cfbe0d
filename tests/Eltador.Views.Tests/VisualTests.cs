/*
 * Drives the visual settings window headlessly and checks that changes made in its pages and
 * presets land in the shared settings objects. Each test starts its own container through
 * StartAsync. That container registers an in-memory preset store inside a fake embedded-data
 * object, and a settings provider backed by a fresh temp JSON file, so no presets or settings
 * carry over between tests. Each test shows the window, then reaches the view models through the
 * DataContext of the RenderingSettings or PresetsPanel found in its logical tree.
 */
using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Eltador.Cad.Documents;
using Eltador.Cad.EmbeddedData;
using Eltador.EltadorSettings;
using Eltador.Renderer;
using Eltador.ViewModels.Presets;
using Eltador.ViewModels.Renderer;
using Eltador.ViewModels.Settings.Visual;
using Eltador.Views.Settings.Presets;
using Eltador.Views.Settings.Visual;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The visual settings window: its pages reach the renderer, its presets keep and bring back the settings, also through a preset file.</summary>
public class VisualTests
{
    /// <summary>
    /// A fake document that is open, accessible and able to hold embedded data; it is passed to
    /// TestViews.StartAsync for every container this class starts.
    /// </summary>
    private readonly ICadDocument _document = FakeCad.Create<ICadDocument>(new()
    {
        ["Name"] = "House", ["IsClosed"] = false, ["IsAccessible"] = true, ["SupportsEmbeddedData"] = true,
    });

    private Task<TestViews> StartAsync() => TestViews.StartAsync(b =>
    {
        var presets = new SiteContextTests.MemoryStore();
        b.RegisterInstance(FakeCad.Create<ICadEmbeddedData>(new() { ["VisualSettingPresets"] = presets })).As<ICadEmbeddedData>();
        // A new GUID in the file name gives each container its own settings file. SingleInstance
        // makes the window and the test resolve the same provider, so values set by the test are
        // the ones the presets read.
        b.Register(_ => new SettingsDataProvider(Path.Combine(Path.GetTempPath(), $"visual-{Guid.NewGuid():N}.json"))).AsSelf().As<ISettingsDataProvider>().SingleInstance();
    }, _document);

    [AvaloniaFact]
    public async Task ARenderModeChosenInTheWindowReachesTheRenderer()
    {
        await using var views = await StartAsync();
        var window = views.Container.Resolve<VisualSettingsWindow>();
        window.Show();
        // The cast takes the view model bound to the first RenderingSettings page; the test sets
        // its properties in place of clicks in the window.
        var rendering = (RenderingSettingsViewModel)window.GetLogicalDescendants().OfType<RenderingSettings>().First().DataContext!;
        var setter = views.Container.Resolve<RendererSettingsSetter>();

        rendering.RenderMode = RenderModes.Polystyrol;
        rendering.FieldOfView.ActiveValue = 75;

        // The render mode reaches the setter as a boolean setting named r_polystyrolMode, while
        // the field of view keeps the name of its Setting type.
        Assert.True(setter.TryGet("r_polystyrolMode", out var polystyrol) && (bool)polystyrol!);
        Assert.True(setter.TryGet(nameof(Setting.FieldOfView), out var fov) && (double)fov! == 75);
        // A fresh resolve of the view model must also report Polystyrol, so the window's view
        // model and the container's agree on the mode.
        Assert.Equal(RenderModes.Polystyrol, views.Container.Resolve<RenderingSettingsViewModel>().RenderMode);
    }

    [AvaloniaFact]
    public async Task APresetKeepsItsSettingsAndActivatingItBringsThemBack()
    {
        await using var views = await StartAsync();
        var window = views.Container.Resolve<VisualSettingsWindow>();
        window.Show();
        var presets = (PresetsPanelViewModel)window.GetLogicalDescendants().OfType<PresetsPanel>().First().DataContext!;
        var data = views.Container.Resolve<ISettingsDataProvider>().CurrentSettingsData;
        // The panel starts with exactly one preset, expected later under the name Preset 1.
        var first = Assert.Single(presets.Presets);

        data.SetValue<Setting.FieldOfView, double>(90);
        await presets.CreateNewPresetAsync("Wide");
        data.SetValue<Setting.FieldOfView, double>(30);
        presets.SelectedPreset = first;
        await presets.UpdateActivePresetAsync();

        // After the first preset is selected and UpdateActivePresetAsync runs, the field of view
        // must read 90, the value present when Wide was created, not the 30 set afterwards.
        Assert.Equal(90, data.GetValue<Setting.FieldOfView, double>());
        // Presets are listed in creation order, with the starting preset before Wide.
        Assert.Equal(["Preset 1", "Wide"], presets.Presets.Select(p => p.Name));
    }

    [AvaloniaFact]
    public async Task APresetSavedToAFileIsImportedBack()
    {
        // A fresh temp subdirectory holds the exported file and is deleted with its contents at
        // the end of the test.
        var folder = Directory.CreateTempSubdirectory("presets").FullName;
        await using var views = await StartAsync();
        var window = views.Container.Resolve<VisualSettingsWindow>();
        window.Show();
        var presets = (PresetsPanelViewModel)window.GetLogicalDescendants().OfType<PresetsPanel>().First().DataContext!;
        var data = views.Container.Resolve<ISettingsDataProvider>().CurrentSettingsData;
        data.SetValue<Setting.FieldOfView, double>(90);
        await presets.CreateNewPresetAsync("Wide");
        // The file name uses PresetExtension from the view model.
        var file = Path.Combine(folder, "Wide" + PresetsPanelViewModel.PresetExtension);

        await presets.SavePresetToFileAsync(presets.SelectedPreset!.Id, file);
        data.SetValue<Setting.FieldOfView, double>(30);
        // Wide is deleted after saving and the value is changed to 30, so the later import can
        // only bring back 90 from the file.
        await presets.DeletePresetAsync(presets.SelectedPreset!.Id);
        await presets.ImportPresetAsync(file);

        // The imported preset is expected at the end of the list, keeping the name it was saved
        // with.
        var imported = presets.Presets.Last();
        Assert.Equal("Wide", imported.Name);
        presets.SelectedPreset = imported;
        await presets.UpdateActivePresetAsync();
        Assert.Equal(90, data.GetValue<Setting.FieldOfView, double>());
        Directory.Delete(folder, true);
    }
}
