/*
 * Opens the renderer window through the host's start request and sends the J key to its surface,
 * then checks what the light management side panel does. The first test works its preset commands
 * against the resolved ILightManagement. The second puts two exported lights into the scene and
 * edits them together through the intensity editor, then reads the written intensities back from
 * the scene's world.
 */
using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using Eltador.Cad.EmbeddedData;
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.FlatWorld;
using Eltador.Cad.RenderingSync;
using Eltador.ViewModels;
using Eltador.ViewModels.LightManagement;
using Eltador.Views.LightManagement;
using GlmSharp;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

public class LightManagementViewsTests
{
    [AvaloniaFact]
    public async Task TheJKeyOpensTheLightManagerWhosePresetsAreRenamedAndDuplicatedWithTheirValues()
    {
        // The embedded-data service is a FakeCad with an empty table, so any member call other
        // than adding or removing an event handler throws NotSupportedException.
        await using var views = await StartAsync(b => b.RegisterInstance(FakeCad.Create<ICadEmbeddedData>()).As<ICadEmbeddedData>());
        // Raise calls the handlers the views attached to the fake's StartRendererRequested event,
        // with a fresh AsyncEventArgs, as the plug-in would.
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        // The key goes to the renderer surface and sets only PhysicalKey, so the shortcut is
        // expected to match the physical key rather than the layout key.
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.J });
        await WaitFor(() => window.SidePanel is LightManagementPanel);
        Assert.Equal(GuiMode.LightManagement, views.Container.Resolve<IApplicationState>().GuiMode);

        var viewModel = (LightManagementViewModel)((LightManagementPanel)window.SidePanel!).DataContext!;
        var lights = views.Container.Resolve<ILightManagement>();

        viewModel.IsPresetActive = true;
        var preset = Assert.Single(viewModel.Presets);
        // The padded name is saved as "Evening", so the save is expected to trim it.
        preset.Name = " Evening ";
        preset.SaveCommand.Execute(null);
        var lamp = new LightState("lamp", "Lamp", LightType.Spot, true, new vec4(1, 1, 1, 1), 40);
        // The lamp is set after the save and before the duplicate, and the copy is expected to
        // hold it (see the second assertion below).
        lights.SetLights([lamp]);
        preset.DuplicateCommand.Execute(null);

        // The copy gets the localized new-preset name formatted with 2, and the first preset keeps
        // its trimmed name.
        Assert.Equal(["Evening", string.Format(Localization.LightManagement.NewPreset_Name, 2)], lights.Presets.Select(p => p.Name));
        Assert.Equal(lamp, lights.Presets[1].Lights["lamp"]);
        Assert.Same(lights.Presets[1], viewModel.SelectedPreset!.Preset);
        Assert.True(viewModel.SelectedPreset.IsNew);
    }

    [AvaloniaFact]
    public async Task TheJKeyShowsTheLightsOfTheModelWhoseTickedLightsTheIntensitySliderScalesTogether()
    {
        await using var views = await StartAsync(b =>
        {
            b.RegisterInstance(FakeCad.Create<ICadEmbeddedData>()).As<ICadEmbeddedData>();
            // ValidSessions reports a valid session, so the licence does not block the edit that
            // this test saves.
            b.RegisterType<MaterialsTests.ValidSessions>().As<Eltador.License.Services.IChaosSessionManager>().SingleInstance();
        });
        // The instance and its definition share the id, and both visibility flags are set.
        static ExportedModelInstance Light(string id, ExportedLight light) =>
            new() { Id = new(id), IsVisible = true, IsLayerVisible = true, Definition = new() { Id = new(id), Content = light } };
        // The world is set before the panel opens, and the panel's list is built from it.
        views.Container.Resolve<EltadorScene>().FlatWorldHandle = new FlatWorldHandle(new ExportedWorld
        {
            Geometry = new() { Id = new("root"), Definition = new() { Id = new("root"), SubInstances = [
                Light("lamp", new ExportedPointLight { Name = "Lamp", Intensity = 40 }),
                Light("spot", new ExportedSpotLight { Name = "Spot", Intensity = 80 })] } },
        }, new FlatWorldContext());
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.J });
        await WaitFor(() => window.SidePanel is LightManagementPanel);

        // The query is a function so that it can be run again while the list items are still being
        // created; it takes the first text in each item that reads Lamp or Spot.
        var names = () => window.SidePanel!.GetVisualDescendants().OfType<LightItemView>()
            .Select(v => v.GetVisualDescendants().OfType<TextBlock>().First(t => t.Text is "Lamp" or "Spot").Text).ToList();
        await WaitFor(() => names().Count == 2);
        Assert.Equal(["Lamp", "Spot"], names());

        // Both lights ticked in a preset and edited together: three steps down the intensity slider, Reset
        // (back to no change, not to the first light's intensity), then five steps down halve each.
        var viewModel = (LightManagementViewModel)window.SidePanel!.DataContext!;
        viewModel.IsPresetActive = true;
        // Selecting every row ticks both lights, so the editor edits them as a group.
        window.SidePanel.GetVisualDescendants().OfType<LightsListBox>().Single().SelectAll();
        var edit = window.SidePanel.GetVisualDescendants().OfType<Button>().Single(b => b.Name == "EditLightsButton");
        LightManagementPanel.EditLightsCommand.Execute(edit.CommandParameter, edit);
        var editor = await WaitForWindow<Window>(w => w.GetVisualDescendants().OfType<LightEditorView>().Any());
        var intensity = editor.GetVisualDescendants().OfType<Eltador.AvaloniaTheme.InputSlider>().First();
        var slider = intensity.GetVisualDescendants().OfType<Slider>().Single();
        var reset = intensity.GetVisualDescendants().OfType<Button>().Single(b => b.Name == "ResetButton");
        Assert.Equal((-10, 10), (slider.Minimum, slider.Maximum));
        // Presses 1 to 3 move the slider down three steps. Reset runs before the fourth press, and
        // presses 4 to 8 are the five steps that take 40 and 80 to 20 and 40.
        for (var step = 0; step < 8; step++)
        {
            if (step == 3)
            {
                reset.Command!.Execute(reset.CommandParameter);
            }
            slider.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, Key = Key.Left });
        }
        Click(editor.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, Localization.Miscellaneous.Generic_Save_Button)));
        var world = views.Container.Resolve<EltadorScene>().FlatWorldHandle!.World.Geometry!.Definition!.SubInstances!;
        // The intensities are read in SubInstances order, lamp first and spot second.
        Assert.Equal([20.0, 40.0], world.Select(i => ((ExportedLight)i.Definition!.Content!).Intensity));
    }
}
