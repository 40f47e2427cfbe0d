using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Eltador.Cad.Documents;
using Eltador.Cad.Materials;
using Eltador.Cad.RenderingSync;
using Eltador.License.Services;
using Eltador.ViewModels;
using Eltador.ViewModels.LightManagement;
using Eltador.ViewModels.Materials.ExchangeableExport;
using Eltador.ViewModels.Materials.ExchangeableImport;
using Eltador.Views.LightManagement;
using GlmSharp;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The library import below the licence gate, and the light presets of the renderer's light manager.</summary>
public class Issue18Tests
{
    [Fact]
    public async Task LibraryImportPutsTheMaterialIntoTheModelAndAsksBeforeOverwritingATexture()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            var image = Path.Combine(folder, "brick.png");
            await File.WriteAllTextAsync(image, "library");
            var package = Path.Combine(folder, "brick.matpkg");
            await MaterialPackage.WriteAsync(new DefaultMaterial
            {
                Name = "Brick",
                Albedo = new TextureAlbedoSettings { Texture = new ImageTexture { ImageSource = new FilepathTextureSource { Filepath = image } } },
            }, package);
            var textures = Path.Combine(folder, "textures");
            var texture = Path.Combine(textures, "brick.png");
            Directory.CreateDirectory(textures);
            await File.WriteAllTextAsync(texture, "mine");
            var asked = new List<string>();

            // The library window's import, past its licence gate: read the package, then import into the document.
            var material = await MaterialPackage.ReadAsync(package, textures, path => { asked.Add(path); return Task.FromResult(false); });
            var document = FakeCad.Create<ICadDocument>();
            var materials = new MaterialsTests.HostMaterials();
            var importer = new MaterialImporter(materials, document, FakeCad.Create<IExchangeableMaterialExporter>(),
                new ActiveLicenseGuard(new Eltador.LicenseServer.StandIn.RefusingSessionManager()));
            var imported = await importer.ImportMaterialAsync(material, "Brick 2");

            Assert.Equal([texture], asked);
            Assert.Equal("mine", await File.ReadAllTextAsync(texture));
            Assert.Same(imported, Assert.Single(await materials.GetAllMaterialsAsync(document)));
            var read = await imported.ReadAsync();
            Assert.Equal("Brick 2", read.Name);
            var source = ((read.Albedo as TextureAlbedoSettings)?.Texture as ImageTexture)?.ImageSource;
            Assert.Equal(texture, Assert.IsType<FilepathTextureSource>(source).Filepath);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [AvaloniaFact]
    public async Task ALightPresetIsRenamedAndDuplicatedWithItsValues()
    {
        await using var views = await StartAsync();
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        var surface = (Control)((ContentControl)window.RendererPanel).Content!;
        surface.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, PhysicalKey = PhysicalKey.J });
        await WaitFor(() => window.SidePanel is LightManagementPanel);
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
}
