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
        await using var views = await StartAsync(b => b.RegisterInstance(FakeCad.Create<ICadEmbeddedData>()).As<ICadEmbeddedData>());
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.J });
        await WaitFor(() => window.SidePanel is LightManagementPanel);
        Assert.Equal(GuiMode.LightManagement, views.Container.Resolve<IApplicationState>().GuiMode);

        var viewModel = (LightManagementViewModel)((LightManagementPanel)window.SidePanel!).DataContext!;
        var lights = views.Container.Resolve<ILightManagement>();

        viewModel.IsPresetActive = true;
        var preset = Assert.Single(viewModel.Presets);
        preset.Name = " Evening ";
        preset.SaveCommand.Execute(null);
        var lamp = new LightState("lamp", "Lamp", LightType.Spot, true, new vec4(1, 1, 1, 1), 40);
        lights.SetLights([lamp]);
        preset.DuplicateCommand.Execute(null);

        Assert.Equal(["Evening", string.Format(Localization.LightManagement.NewPreset_Name, 2)], lights.Presets.Select(p => p.Name));
        Assert.Equal(lamp, lights.Presets[1].Lights["lamp"]);
        Assert.Same(lights.Presets[1], viewModel.SelectedPreset!.Preset);
        Assert.True(viewModel.SelectedPreset.IsNew);
    }

    [AvaloniaFact]
    public async Task TheJKeyShowsTheLightsOfTheModel()
    {
        await using var views = await StartAsync(b => b.RegisterInstance(FakeCad.Create<ICadEmbeddedData>()).As<ICadEmbeddedData>());
        static ExportedModelInstance Light(string id, ExportedLight light) =>
            new() { Id = new(id), IsVisible = true, IsLayerVisible = true, Definition = new() { Id = new(id), Content = light } };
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

        var names = () => window.SidePanel!.GetVisualDescendants().OfType<LightItemView>()
            .Select(v => v.GetVisualDescendants().OfType<TextBlock>().First(t => t.Text is "Lamp" or "Spot").Text).ToList();
        await WaitFor(() => names().Count == 2);
        Assert.Equal(["Lamp", "Spot"], names());
    }
}
