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

/// <summary>The library import below the licence gate: the texture-overwrite question, the material in the model.</summary>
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
}
