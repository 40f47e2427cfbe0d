/*
 * Checks three root services of the views. The skybox test reads the SkyboxProvider's settings for
 * one bundled skybox and expects none for None. The keyboard test raises Shift down and up on a
 * started renderer's surface and watches IEltadorKeyboard follow. The first steps test points the
 * settings at a temporary file, so a new SettingsDataProvider can read back the window's saved
 * choice.
 */
using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Eltador.Cad.RenderingSync;
using Eltador.EltadorSettings;
using Eltador.RendererApi.StandIn;
using Eltador.ViewModels;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The root services of the views.</summary>
public class RootServicesTests
{
    [AvaloniaFact]
    public async Task TheBundledSkyboxIsExtractedWithItsSettings()
    {
        await using var views = await TestViews.StartAsync();
        var settings = views.Container.Resolve<SkyboxProvider>().GetSkyboxSettings(SkyboxProvider.Skybox.WoodenLoungeBW);

        // The skybox file is expected as the last setting, and IsType fails if that setting is of
        // another type.
        var skybox = Assert.IsType<Setting.SkyboxFile>(settings[^1]);
        Assert.EndsWith("WoodenLoungeBW.hdr", skybox.Value);
        // The extracted file must exist and begin with the expected header, which shows its
        // contents were written and not just its path.
        Assert.StartsWith("#?RADIANCE", File.ReadAllText(skybox.Value));
        Assert.Empty(views.Container.Resolve<SkyboxProvider>().GetSkyboxSettings(SkyboxProvider.Skybox.None));
    }

    [AvaloniaFact]
    public async Task TheKeyboardTellsShiftHeldInTheRenderer()
    {
        await using var views = await StartAsync();
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        await WaitFor(() => views.Container.Resolve<EltadorInstance>().IsRunning);
        var keyboard = views.Container.Resolve<IEltadorKeyboard>();
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;

        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.ShiftLeft });
        await WaitFor(() => keyboard.IsShiftPressed);
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyUpEvent, PhysicalKey = PhysicalKey.ShiftLeft });
        await WaitFor(() => !keyboard.IsShiftPressed);
        window.Close();
    }

    [AvaloniaFact]
    public async Task TheFirstStepsLinkToTheHostsPageAndCanBeTurnedOff()
    {
        var file = Path.Combine(Path.GetTempPath(), $"settings-{Guid.NewGuid():N}.json");
        // A single SettingsDataProvider on a uniquely named temporary file replaces the default,
        // so the window's saved choice lands where the test can read it.
        await using var views = await StartAsync(b => b.Register(_ => new SettingsDataProvider(file)).AsSelf().As<ISettingsDataProvider>().SingleInstance());
        var window = views.Container.Resolve<FirstStepsWindow>();
        window.Show();

        Assert.Contains("ESKETCHUP/127736748/First+Steps", window.FindControl<Eltador.AvaloniaTheme.HyperlinkButton>("FirstStepsLink")!.NavigateUri!.AbsoluteUri);
        var doNotShowAgain = window.FindControl<CheckBox>("DoNotShowAgainCheckBox")!;
        Assert.False(doNotShowAgain.IsChecked);
        doNotShowAgain.IsChecked = true;
        window.Close();

        // A fresh provider reads the file, so the value checked is the one saved when the window
        // closed, not one held in memory.
        Assert.False(new SettingsDataProvider(file).CurrentSettingsData.GetValue<Setting.ShowFirstSteps, bool>());
        File.Delete(file);
    }
}
