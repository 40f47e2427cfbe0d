using Autofac;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Eltador.EltadorSettings;
using Eltador.Cad.Documents;
using Eltador.Cad.Materials;
using Eltador.Cad.RenderingSync;
using Eltador.License.Services;
using Eltador.ViewModels;
using Eltador.ViewModels.LightManagement;
using Eltador.ViewModels.Materials;
using Eltador.ViewModels.Materials.ExchangeableExport;
using Eltador.ViewModels.Materials.ExchangeableImport;
using Eltador.Views.LightManagement;
using Eltador.Views.Materials;
using Eltador.Views.Materials.Listing;
using GlmSharp;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The library and editor imports below the licence gate: the texture-overwrite question, the material in the model.</summary>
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
    public async Task EditorImportOverAnExistingTextureAsksAndOverwritesIt()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            var image = Path.Combine(folder, "brick.png");
            await File.WriteAllTextAsync(image, "package");
            var package = Path.Combine(folder, "brick.matpkg");
            await MaterialPackage.WriteAsync(new DefaultMaterial
            {
                Albedo = new TextureAlbedoSettings { Texture = new ImageTexture { ImageSource = new FilepathTextureSource { Filepath = image } } },
            }, package);
            var texture = Path.Combine(folder, "textures", "brick.png");
            Directory.CreateDirectory(Path.GetDirectoryName(texture)!);
            await File.WriteAllTextAsync(texture, "mine");
            var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House" });
            var brick = new MaterialsTests.HostMaterial(new DefaultMaterial { Name = "Brick" }, document);
            var materials = new MaterialsTests.HostMaterials(brick);
            await using var views = await StartAsync(b =>
            {
                b.RegisterInstance(materials).As<ICadMaterials>();
                b.RegisterType<ValidSessions>().As<IChaosSessionManager>().SingleInstance();
            }, document);
            views.Container.Resolve<ActiveLicenseGuard>();
            views.Container.Resolve<ISettingsDataProvider>().CurrentSettingsData.SetValue<Setting.ImportedTexturesPath, string>(Path.GetDirectoryName(texture)!);
            // The user picks the package in the file dialog.
            var picked = FakeCad.Create<IStorageFile>(new() { ["Path"] = new Uri(package) });
            var files = FakeCad.Create<IStorageProvider>(new() { ["OpenFilePickerAsync"] = Task.FromResult<IReadOnlyList<IStorageFile>>([picked]) });

            materials.RequestEditor(brick);
            var window = await WaitForWindow<MaterialEditorWindow>();
            var viewModel = Assert.IsType<MaterialEditorWindowViewModel>(window.DataContext);
            await WaitFor(() => viewModel.MaterialEditorModel.MaterialEditingEnabled);
            typeof(TopLevel).GetField("_storageProvider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.SetValue(window, files);
            // The user answers the question while the import waits on it.
            using var answer = Window.WindowOpenedEvent.AddClassHandler<MaterialTextureOverwriteConfirmationDialog>((dialog, _) =>
                Dispatcher.UIThread.Post(() => Click(((StackPanel)dialog.Footer!).Children.OfType<Button>().Single(b => b.IsDefault))));
            MaterialList.ImportMaterialCommand.Execute("Brick", window);

            await WaitFor(() => materials.GetAllMaterialsAsync(document).Result.Length == 2);
            Assert.Equal("package", await File.ReadAllTextAsync(texture));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    /// <summary>A licence service that gives the product a valid session (itself).</summary>
    private sealed class ValidSessions : IChaosSessionManager, IProductSession, ILicenseSession
    {
        public event EventHandler<ProductSessionChangedEventArgs>? ProductSessionChanged;
        public event EventHandler<LicenseSessionChangedEventArgs>? LicenseSessionChanged { add { } remove { } }
        public ProductId ProductId => ProductId.Eltador;
        public ProductSessionState State => ProductSessionState.Valid;
        public ChaosLicenseError Error => ChaosLicenseError.Authorized;
        public ProductLicense? License { get; } = new() { Type = LicenseType.Commercial, IsCommercial = true };
        public void Dispose() { }

        public Task<IProductSession> BeginSessionAsync(ProductId productId, CancellationToken cancellationToken)
        {
            ProductSessionChanged?.Invoke(this, new(this, ProductSessionState.Engaged, ProductSessionChangeReason.None));
            return Task.FromResult<IProductSession>(this);
        }

        public bool TryGetLicenseSession(ProductId productId, out ILicenseSession? session) => (session = this) is not null;
    }
}
