/*
 * Drives the material editor, material list, material library, texture import and custom-objects
 * window over in-file host doubles. HostMaterial records every write in Written and always reads
 * back its original data. HostMaterials keeps a document-filtered list and the selection, and
 * raises the add, remove, editor and library events that the views listen to. HostCustomObjects
 * records placements and writes. ValidSessions reports a valid licence. Tests that need the view
 * container start it with StartAsync and register these doubles. The rest build view models
 * directly and wait for writes through LastWrite.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using AlbedoMaterialEditor = Eltador.Views.Materials.AlbedoMaterialEditor;
using Avalonia.Markup.Xaml.Styling;
using Eltador.Cad.CustomObjects;
using Eltador.Cad.Documents;
using Eltador.Cad.Materials;
using Eltador.Events;
using Eltador.FileSystem;
using Eltador.License.Services;
using Eltador.Localization;
using Eltador.ViewModels;
using Eltador.ViewModels.CustomObjects;
using Eltador.ViewModels.Materials;
using Eltador.ViewModels.Materials.Listing;
using Eltador.ViewModels.Materials.Textures;
using Eltador.Views.Materials.Listing;
using Eltador.ViewModels.MaterialLibrary;
using Eltador.Views.MaterialLibrary;
using MaterialEditorWindow = Eltador.Views.Materials.MaterialEditorWindow;
using Eltador.Views.CustomObjects;
using GlmSharp;
using MaterialEditorView = Eltador.Views.Materials.MaterialEditor;
using Avalonia.Input;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.EltadorSettings;
using Eltador.Cad.RenderingSync;
using Eltador.ViewModels.Materials.ExchangeableExport;
using Eltador.ViewModels.Materials.ExchangeableImport;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The material editor and library with their imports, and the objects window and its lights, over a host's materials and custom objects.</summary>
public class MaterialsTests
{
    [AvaloniaFact]
    public async Task EditorAlbedoColourReachesTheHostMaterial()
    {
        await using var views = await StartAsync();
        // No document is given, so this material's Document is null. This test does not need one.
        var material = new HostMaterial(new DefaultMaterial { Name = "Brick", Albedo = new ColorAlbedoSettings { Color = new dvec3(0.5, 0.5, 0.5) } });
        var viewModel = new MaterialEditorViewModel(material);
        await viewModel.LoadAsync();
        var window = new Window { Content = new MaterialEditorView { DataContext = viewModel } };
        window.Show();

        var albedo = window.GetVisualDescendants().OfType<AlbedoMaterialEditor>().Single();
        var colour = albedo.GetVisualDescendants().OfType<HeaderedContentControl>()
            .First(c => Equals(c.Header, MaterialEditor.Albedo_Color_Name));
        // Typing "#FF0000" is expected to become dvec3(1, 0, 0): 255 of 255 is 1 in red, and green
        // and blue are 0.
        colour.GetVisualDescendants().OfType<TextBox>().Single().Text = "#FF0000";
        // LastWrite is awaited so that the write has reached Written before it is read.
        await viewModel.LastWrite;

        // The last write is checked, and the name is expected to come through untouched alongside
        // the new colour.
        var written = Assert.IsType<DefaultMaterial>(material.Written.Last());
        Assert.Equal("Brick", written.Name);
        Assert.Equal(new dvec3(1, 0, 0), Assert.IsType<ColorAlbedoSettings>(written.Albedo).Color);
        window.Close();
    }

    [AvaloniaFact]
    public async Task AGlassMaterialsEditorShowsItsOpacitySliderAndNoCarpetSection()
    {
        await using var views = await StartAsync();
        var viewModel = new MaterialEditorViewModel(new HostMaterial(new GlassMaterial { Name = "Window", Transparency = new AlphaTransparencySettings { Opacity = 0.3 } }));
        await viewModel.LoadAsync();
        var window = new Window { Content = new MaterialEditorView { DataContext = viewModel } };
        window.Show();

        var opacity = window.GetVisualDescendants().OfType<Eltador.Views.Materials.GlassMaterialEditor>().Single().GetVisualDescendants()
            .OfType<HeaderedContentControl>().Single(c => Equals(c.Header, MaterialEditor.Transparency_Opacity_Name));
        // The glass material's 0.3 opacity is expected to show as the value of the slider under
        // the opacity header.
        Assert.Equal(0.3, opacity.GetVisualDescendants().OfType<Eltador.AvaloniaTheme.InputSlider>().Single().Value);
        // The carpet editor is in the visual tree but hidden, so Single finds it and IsVisible
        // tells the two cases apart.
        Assert.False(window.GetVisualDescendants().OfType<Eltador.Views.Materials.CarpetMaterialEditor>().Single().IsVisible);
        window.Close();
    }

    /// <summary>
    /// This is a plain Fact: it uses only the view model and needs no Avalonia UI thread or window.
    /// </summary>
    [Fact]
    public async Task WaterSettingsRoundTripThroughTheEditor()
    {
        var water = new WaterMaterial
        {
            Name = "Pool",
            WaterColor = new dvec3(0.1, 0.4, 0.5),
            WaveHeight = 0.3,
            WaveScale = 0.6,
            CausticsIntensity = 0.7,
            WindSettingsOverrides = new WindSettings { Intensity = 0.2, DirectionAngle = 90 },
        };
        var material = new HostMaterial(water);
        var viewModel = new MaterialEditorViewModel(material);
        await viewModel.LoadAsync();

        // Water is expected to have no albedo section.
        Assert.Equal(MaterialType.Water, viewModel.Type.ActiveValue);
        Assert.Null(viewModel.Albedo);
        viewModel.Water!.WaveHeight.ActiveValue = 0.8;
        await viewModel.LastWrite;
        // Single checks that loading wrote nothing and the one change wrote exactly once.
        var written = Assert.IsType<WaterMaterial>(material.Written.Single());
        Assert.Equal(0.8, written.WaveHeight);
        // Every field that was not edited is expected to be written back unchanged, wind overrides
        // included.
        Assert.Equal((water.WaterColor, water.WaveScale, water.CausticsIntensity, water.WindSettingsOverrides),
            (written.WaterColor, written.WaveScale, written.CausticsIntensity, written.WindSettingsOverrides));

        // Turning the override off is expected to write the material with WindSettingsOverrides
        // set to null.
        viewModel.Water.OverrideWindSettings.ActiveValue = false;
        await viewModel.LastWrite;
        Assert.Null(Assert.IsType<WaterMaterial>(material.Written.Last()).WindSettingsOverrides);
    }

    [Fact]
    public async Task NewTypeKeepsTheAlbedoAndWritesTheNewKind()
    {
        var material = new HostMaterial(new DefaultMaterial { Albedo = new ColorAlbedoSettings { Color = new dvec3(0.2, 0.3, 0.4) } });
        var viewModel = new MaterialEditorViewModel(material);
        await viewModel.LoadAsync();

        // Changing the type writes a material of the new kind. The test expects the albedo colour
        // to carry over, grass settings to be filled in, and the transparency section to go.
        viewModel.Type.ActiveValue = MaterialType.Grass;
        await viewModel.LastWrite;

        var written = Assert.IsType<GrassMaterial>(material.Written.Last());
        Assert.Equal(new dvec3(0.2, 0.3, 0.4), Assert.IsType<ColorAlbedoSettings>(written.Albedo).Color);
        Assert.NotNull(written.GrassSettings);
        Assert.Null(viewModel.Transparency);
    }

    [AvaloniaFact]
    public async Task MaterialListFollowsTheDocumentAndSelectsInTheHost()
    {
        await using var views = await StartAsync();
        // With an empty table this document answers no property. It serves only as an identity
        // that HostMaterials compares with ==.
        var document = FakeCad.Create<ICadDocument>();
        var brick = new HostMaterial(new DefaultMaterial { Name = "Brick" }, document);
        var materials = new HostMaterials(brick);
        var viewModel = new MaterialListViewModel(materials, document);
        await viewModel.LoadTask;
        var window = new Window { Content = new MaterialList { DataContext = viewModel } };
        window.Show();

        var list = window.GetVisualDescendants().OfType<ListBox>().Single();
        // Selecting the row is expected to call SelectMaterialAsync on the host, which is what
        // sets Selected.
        list.SelectedItem = viewModel.MaterialEntries.Single();
        Assert.Same(brick, materials.Selected);

        var glass = new HostMaterial(new GlassMaterial { Name = "Glass" }, document);
        // Add and Remove raise MaterialAdded and MaterialRemoved. The list is expected to follow
        // these events without being reloaded.
        materials.Add(glass);
        materials.Remove(brick);
        Assert.Equal(["Glass"], viewModel.MaterialEntries.Select(e => e.Name));
        window.Close();
    }

    [AvaloniaFact]
    public async Task PlacingALightWithoutLicenceShowsThePendingBox()
    {
        var customObjects = new HostCustomObjects();
        // No session manager is registered here, so the licence guard is expected to see an
        // inactive licence.
        await using var views = await StartAsync(b =>
        {
            b.RegisterInstance(customObjects).As<ICadCustomObjects>();
            b.RegisterType<ActiveLicenseGuard>().SingleInstance();
            b.RegisterType<CustomObjectsViewModel>();
            b.RegisterType<CustomObjectsWindow>();
            b.RegisterType<NativeFileSystemProvider>().As<IFileSystemProvider>();
            b.RegisterInstance(new ProjectSettings()).As<IProjectSettings>();
        });
        var window = views.Container.Resolve<CustomObjectsWindow>();
        window.Show();

        var list = window.GetLogicalDescendants().OfType<ListBox>().Single(l => l.Name == "ObjectListBox");
        // Choosing the Spot item is what tries to place the light.
        list.SelectedItem = list.Items.OfType<ListBoxItem>().Single(i => i.Name == "Spot");

        // The box shares the objects window's title, so the objects window is excluded by
        // reference.
        var box = await WaitForWindow<Window>(w => w.Title == SketchUp.Objects_Title && w != window);
        Assert.Contains(box.GetLogicalDescendants().OfType<TextBlock>(), t => t.Text == Localization.Licensing.WindowLicense_StatusPending_Body);
        Assert.Empty(customObjects.Placed);
        // Calling PlaceObject directly is refused by the guard, and the host's Placed list stays
        // empty.
        Assert.Throws<InactiveLicenseException>(() => { _ = views.Container.Resolve<CustomObjectsViewModel>().PlaceObject(CustomObjectDefaults.SpotLight); });
    }

    [Fact]
    public async Task SelectedLightEditsAreWrittenAndAProfileMakesAnIesLight()
    {
        var customObjects = new HostCustomObjects();
        // The refusing session manager is used, yet edits to a selected light are expected to be
        // written. Only placing new objects is shown going through the licence check.
        var viewModel = new CustomObjectsViewModel(customObjects, new ActiveLicenseGuard(new Eltador.LicenseServer.StandIn.RefusingSessionManager()));
        // Select raises SelectedObjectChanged, which the view model is expected to turn into a
        // light editor with a spot strategy.
        customObjects.Select(new SpotLight { LuminousIntensity = 50, BeamAngle = 30 });

        Assert.True(viewModel.LightViewModel.IsVisible);
        Assert.False(viewModel.SoundViewModel.IsVisible);
        var spot = Assert.IsType<SpotLightStrategy>(viewModel.LightViewModel.Strategy);
        // Between BeginChange and EndChange nothing is written. EndChange writes once, with the
        // new 60-degree beam and the old intensity.
        viewModel.LightViewModel.BeginChange();
        spot.BeamAngle.ActiveValue = 60;
        Assert.Empty(customObjects.Written);
        viewModel.LightViewModel.EndChange();
        Assert.Equal(new SpotLight { LuminousIntensity = 50, BeamAngle = 60 }, customObjects.Written.Single());

        // The profile is a temporary file. The finally block deletes it even if loading throws.
        var profile = Path.GetTempFileName();
        await File.WriteAllTextAsync(profile, "IESNA:LM-63-2002");
        try
        {
            spot.LoadIesFile(profile);
        }
        finally
        {
            File.Delete(profile);
        }
        // Loading a profile is expected to turn the spot into an IesLight that keeps the intensity
        // of 50 and to switch the editor to the IES strategy.
        var ies = Assert.IsType<IesLight>(customObjects.Written.Last());
        Assert.Equal(50, ies.LuminousIntensity);
        Assert.IsType<IesLightEditStrategy>(viewModel.LightViewModel.Strategy);
    }


    [AvaloniaFact]
    public async Task EditorRequestOpensTheEditorOnTheSelectedMaterialAndItsEditIsSavedToIt()
    {
        // The document is given a Name because the editor window reads it. Both materials share
        // the document, so the list shows both of them.
        var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House" });
        var brick = new HostMaterial(new DefaultMaterial { Name = "Brick" }, document);
        var glass = new HostMaterial(new DefaultMaterial { Name = "Glass", Albedo = new ColorAlbedoSettings { Color = new dvec3(0.2, 0.4, 0.6) } }, document);
        var materials = new HostMaterials(brick, glass);
        // The document is passed to StartAsync as the current document, and the materials double
        // replaces the host's materials service.
        await using var views = await StartAsync(b => b.RegisterInstance(materials).As<ICadMaterials>(), document);

        // RequestEditor raises OpenMaterialEditorRequested with glass as the selected material, as
        // the host would.
        materials.RequestEditor(glass);
        var window = await WaitForWindow<MaterialEditorWindow>();
        // The licence stand-in refuses: the window shows its licence overlay over the editor.
        await WaitFor(() => OverlayLayer.GetOverlayLayer(window)?.Children.OfType<Eltador.Views.Licensing.LicenseOverlayControl>().Any() == true);
        var viewModel = Assert.IsType<MaterialEditorWindowViewModel>(window.DataContext);
        // The editor loads asynchronously, so the test waits until it has loaded glass itself and
        // not the first material in the list.
        await WaitFor(() => viewModel.MaterialEditorModel.Editor is { DataIsLoaded: true } editor && editor.Material == glass);
        Assert.Same(glass, materials.Selected);
        // The list marks the material the editor opened on.
        Assert.Same(glass, Assert.IsType<MaterialEntry>(window.GetVisualDescendants().OfType<MaterialList>().Single().FindControl<ListBox>("ListBox")!.SelectedItem).Material);

        // Changing the type alone is not expected to write; the next assertion checks this.
        viewModel.MaterialEditorModel.Editor!.Type.ActiveValue = MaterialType.Grass;
        Assert.Empty(glass.Written);
        // The platform reports the window lost focus: the editor saves its edits.
        ((Action)window.PlatformImpl!.GetType().GetProperty("Deactivated")!.GetValue(window.PlatformImpl)!)();
        await WaitFor(() => glass.Written.Count > 0);
        // Exactly one write is expected, of the new kind, with the name and albedo colour of the
        // material the editor opened on.
        var written = Assert.IsType<GrassMaterial>(glass.Written.Single());
        Assert.Equal(("Glass", new dvec3(0.2, 0.4, 0.6)), (written.Name, Assert.IsType<ColorAlbedoSettings>(written.Albedo).Color));
    }

    [AvaloniaFact]
    public async Task LibraryRequestOpensTheLibraryListingTheServicesMaterials()
    {
        // The materials double is empty. The library lists the service's materials, not the
        // document's.
        var document = FakeCad.Create<ICadDocument>(new() { ["Name"] = "House" });
        var materials = new HostMaterials();
        await using var views = await StartAsync(b => b.RegisterInstance(materials).As<ICadMaterials>(), document);

        // RequestLibrary raises OpenMaterialLibraryRequested, which is expected to open the
        // library window.
        materials.RequestLibrary();
        var window = await WaitForWindow<MaterialLibraryWindow>();
        var viewModel = Assert.IsType<MaterialLibraryViewModel>(window.DataContext);
        // The test waits until three materials have loaded and IsLoading has cleared. These fall
        // into two categories, two of them counted as new.
        await WaitFor(() => viewModel.Materials.Count == 3 && !viewModel.IsLoading);
        Assert.Equal(["Wood", "Stone"], viewModel.Categories.Select(c => c.Name));
        Assert.Equal((3, 2), (viewModel.TotalMaterialCount, viewModel.NewMaterialCount));

        // Selecting the second category is expected to narrow the list to its one material. The
        // test waits until that material has finished loading.
        viewModel.SelectedCategory = viewModel.Categories[1].Id;
        await WaitFor(() => viewModel.Materials.Count == 1 && viewModel.Materials[0].LoadingState == LoadingState.Success);
        Assert.Equal("Polished Marble", viewModel.Materials[0].Name);
        // The import button is found by its localized text.
        var import = window.GetVisualDescendants().OfType<Button>().Single(b => b.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == Miscellaneous.Generic_ImportButton));
        // The button stays disabled until a material in the list is selected.
        Assert.False(import.IsEffectivelyEnabled);
        window.FindControl<ListBox>("MaterialList")!.SelectedIndex = 0;
        Assert.True(import.IsEffectivelyEnabled);

        // The licence stand-in refuses: importing needs an active licence.
        await Assert.ThrowsAsync<InactiveLicenseException>(() =>
            viewModel.ImportSingleMaterial(viewModel.Materials[0].Id, CancellationToken.None, _ => Task.FromResult(true), true));
    }

    [Fact]
    public async Task LibraryImportPutsTheMaterialIntoTheModelAndAsksBeforeOverwritingATexture()
    {
        // The files go in a fresh temporary folder, which the finally block deletes with its
        // contents.
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            var image = Path.Combine(folder, "brick.png");
            // The image and the texture hold different text, "library" and "mine", so the
            // assertions can tell which file won.
            await File.WriteAllTextAsync(image, "library");
            var package = Path.Combine(folder, "brick.matpkg");
            await MaterialPackage.WriteAsync(new DefaultMaterial
            {
                Name = "Brick",
                Albedo = new TextureAlbedoSettings { Texture = new ImageTexture { ImageSource = new FilepathTextureSource { Filepath = image } } },
            }, package);
            // The textures folder already holds a brick.png, so the import meets a name clash.
            var textures = Path.Combine(folder, "textures");
            var texture = Path.Combine(textures, "brick.png");
            Directory.CreateDirectory(textures);
            await File.WriteAllTextAsync(texture, "mine");
            var asked = new List<string>();

            // The library window's import, past its licence gate: read the package, then import into the document.
            var material = await MaterialPackage.ReadAsync(package, textures, path => { asked.Add(path); return Task.FromResult(false); });
            var document = FakeCad.Create<ICadDocument>();
            var materials = new HostMaterials();
            // The importer is built directly with a refusing guard, yet ImportMaterialAsync is
            // expected to succeed.
            var importer = new MaterialImporter(materials, document, FakeCad.Create<IExchangeableMaterialExporter>(),
                new ActiveLicenseGuard(new Eltador.LicenseServer.StandIn.RefusingSessionManager()));
            // HostMaterials ignores the name it is given, so the "Brick 2" read back below must
            // already be in the material the importer hands over.
            var imported = await importer.ImportMaterialAsync(material, "Brick 2");

            // The overwrite question was asked once, for the clashing texture path. The callback
            // answered false, so the existing file kept "mine".
            Assert.Equal([texture], asked);
            Assert.Equal("mine", await File.ReadAllTextAsync(texture));
            Assert.Same(imported, Assert.Single(await materials.GetAllMaterialsAsync(document)));
            var read = await imported.ReadAsync();
            Assert.Equal("Brick 2", read.Name);
            var source = ((read.Albedo as TextureAlbedoSettings)?.Texture as ImageTexture)?.ImageSource;
            // The imported material's texture is expected to point at the file in the textures
            // folder, not at the image beside the package.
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
            // The package image says "package", so an overwrite of the existing texture, which
            // says "mine", can be seen.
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
            var brick = new HostMaterial(new DefaultMaterial { Name = "Brick" }, document);
            var materials = new HostMaterials(brick);
            await using var views = await StartAsync(b =>
            {
                b.RegisterInstance(materials).As<ICadMaterials>();
                // ValidSessions gives an active licence, so the editor import gets past its
                // licence gate.
                b.RegisterType<ValidSessions>().As<IChaosSessionManager>().SingleInstance();
            }, document);
            views.Container.Resolve<ActiveLicenseGuard>();
            // The user picks the package in the file dialog.
            var picked = FakeCad.Create<IStorageFile>(new() { ["Path"] = new Uri(package) });
            // FakeCad returns a table value as it is for any arguments, so every call to
            // OpenFilePickerAsync yields the one picked package.
            var files = FakeCad.Create<IStorageProvider>(new() { ["OpenFilePickerAsync"] = Task.FromResult<IReadOnlyList<IStorageFile>>([picked]) });

            materials.RequestEditor(brick);
            var window = await WaitForWindow<MaterialEditorWindow>();
            var viewModel = Assert.IsType<MaterialEditorWindowViewModel>(window.DataContext);
            await WaitFor(() => viewModel.MaterialEditorModel.MaterialEditingEnabled);
            // The window's private storage provider is replaced by reflection, so the editor's
            // file dialog goes through the fake.
            typeof(TopLevel).GetField("_storageProvider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.SetValue(window, files);
            // No texture folder is set yet: the user gives it in the prompt and saves, and the import goes on.
            views.Container.Resolve<ISettingsDataProvider>().CurrentSettingsData.SetValue<Setting.ImportedTexturesPath, string>("");
            // Each prompt window is answered after it has opened, by posting to the UI thread. The
            // using disposes the class handler when the test ends.
            using var folderPrompt = Window.WindowOpenedEvent.AddClassHandler<Eltador.Views.MaterialLibrary.ImportedTexturePathWindow>((prompt, _) => Dispatcher.UIThread.Post(() =>
            {
                // The prompt is given the folder that already holds the clashing texture.
                prompt.FindControl<InputFilepath>("TextureFilePath")!.Filepath = Path.GetDirectoryName(texture)!;
                ApplicationCommands.Save.Execute(null, prompt);
            }));
            // The user answers the question while the import waits on it.
            using var answer = Window.WindowOpenedEvent.AddClassHandler<Eltador.Views.Materials.MaterialTextureOverwriteConfirmationDialog>((dialog, _) =>
                Dispatcher.UIThread.Post(() => Click(((StackPanel)dialog.Footer!).Children.OfType<Button>().Single(b => b.IsDefault))));
            // The command is run with "Brick" as its parameter and the editor window as its
            // target.
            MaterialList.ImportMaterialCommand.Execute("Brick", window);

            // Result is read without blocking, because the double's GetAllMaterialsAsync returns a
            // completed task. Two materials means the import has added its copy.
            await WaitFor(() => materials.GetAllMaterialsAsync(document).Result.Length == 2);
            // The dialog's default button was clicked, and the texture now holds the package's
            // image, so the default answer is expected to overwrite.
            Assert.Equal("package", await File.ReadAllTextAsync(texture));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    /// <summary>A material of the host: it hands out its data and keeps what the editor writes.</summary>
    internal sealed class HostMaterial(Material data, ICadDocument? document = null) : ICadMaterial
    {
        /// <summary>
        /// Writes are kept in order. ReadAsync keeps returning the data given at construction, so
        /// no write is read back.
        /// </summary>
        public List<Material> Written { get; } = [];
        /// <summary>
        /// The null-forgiving operator hides that Document is null when none was given. Such a
        /// material matches no document in HostMaterials.
        /// </summary>
        public ICadDocument Document => document!;
        public string Name => data.Name;
        /// <summary>
        /// The preview is created again on each read of the property.
        /// </summary>
        public Cad.Materials.MaterialPreview Preview => data.CreatePreview();
        /// <summary>
        /// The texture-source option is ignored, and the same data instance is returned every time.
        /// </summary>
        public Task<Material> ReadAsync(TextureSourceOption textureSourceOption = TextureSourceOption.BitmapReadInlineOrCache) => Task.FromResult(data);

        public Task WriteAsync(Material material)
        {
            Written.Add(material);
            return Task.CompletedTask;
        }
    }

    /// <summary>The host's materials of one document: adds, removes and keeps the selection.</summary>
    internal sealed class HostMaterials(params ICadMaterial[] materials) : ICadMaterials
    {
        /// <summary>
        /// The constructor's materials are copied into a list of the double's own, which Add and
        /// Remove then change.
        /// </summary>
        private readonly List<ICadMaterial> _materials = [.. materials];
        /// <summary>
        /// Selected is set only through SelectMaterialAsync, which is what selecting in the views
        /// is expected to call.
        /// </summary>
        public ICadMaterial? Selected { get; private set; }
        public bool AreMaterialEventsSupported => true;
        public TextureTransformationUnit TextureTransformationUnit => TextureTransformationUnit.METERS;
        public event EventHandler<MaterialAddedEventArgs>? MaterialAdded;
        public event EventHandler<MaterialRemovedEventArgs>? MaterialRemoved;
        public event EventHandler<MaterialChangedEventArgs>? MaterialChanged;
        public event EventHandler<SelectedMaterialChangedEventArgs>? SelectedMaterialChanged;
        public event EventHandler<MaterialEditorOpenEventArgs>? OpenMaterialEditorRequested;
        public event EventHandler<AsyncEventArgs>? OpenMaterialLibraryRequested;

        /// <summary>
        /// The material is added to the list before MaterialAdded is raised, so handlers that query
        /// the list already see it.
        /// </summary>
        public void Add(ICadMaterial material)
        {
            _materials.Add(material);
            MaterialAdded?.Invoke(this, new MaterialAddedEventArgs { Material = material });
        }

        /// <summary>
        /// Remove matches by reference, because HostMaterial does not override Equals.
        /// MaterialRemoved is raised even when the material was not in the list.
        /// </summary>
        public void Remove(ICadMaterial material)
        {
            _materials.Remove(material);
            MaterialRemoved?.Invoke(this, new MaterialRemovedEventArgs { Material = material });
        }

        /// <summary>
        /// Materials are filtered by reference equality with the document, so materials created
        /// without a document never match.
        /// </summary>
        public Task<ICadMaterial[]> GetAllMaterialsAsync(ICadDocument document) => Task.FromResult(_materials.Where(m => m.Document == document).ToArray());
        /// <summary>
        /// The name argument is not used. The material data is wrapped as a new HostMaterial in the
        /// document, added (which raises MaterialAdded), and reported as SUCCEEDED.
        /// </summary>
        public Task<(ICadMaterial, MaterialImportResult)> ImportMaterialAsync(ICadDocument document, string name, Material material)
        {
            var imported = new HostMaterial(material, document);
            Add(imported);
            return Task.FromResult<(ICadMaterial, MaterialImportResult)>((imported, MaterialImportResult.SUCCEEDED));
        }
        /// <summary>
        /// Names are returned unchanged.
        /// </summary>
        public Task<string> SanitizeMaterialNameAsync(string materialName) => Task.FromResult(materialName);
        public Task<MaterialNameValidationResult> ValidateMaterialNameAsync(ICadDocument document, string materialName) => throw new NotSupportedException();
        /// <summary>
        /// Each material forms an appearance group of its own.
        /// </summary>
        public Task<ICadMaterial[]> GetAppearanceGroupAsync(ICadMaterial material) => Task.FromResult(new[] { material });

        public Task SelectMaterialAsync(ICadMaterial? material)
        {
            Selected = material;
            return Task.CompletedTask;
        }

        public Task RequestOpenMaterialEditorAsync() => Task.CompletedTask;
        public Task RequestOpenMaterialLibraryAsync() => Task.CompletedTask;

        /// <summary>
        /// The host's editor request is simulated, and the material may be null.
        /// </summary>
        public void RequestEditor(ICadMaterial? material) =>
            OpenMaterialEditorRequested?.Invoke(this, new MaterialEditorOpenEventArgs { SelectedMaterial = material });

        /// <summary>
        /// The host's library request is simulated with fresh AsyncEventArgs.
        /// </summary>
        public void RequestLibrary() => OpenMaterialLibraryRequested?.Invoke(this, new AsyncEventArgs());
    }

    /// <summary>The host's custom objects: keeps what is placed and written, and selects objects.</summary>
    private sealed class HostCustomObjects : ICadCustomObjects
    {
        /// <summary>
        /// Placed and Written record the data in call order, for the assertions.
        /// </summary>
        public List<CustomObject> Placed { get; } = [];
        public List<CustomObject> Written { get; } = [];
        public event EventHandler<AsyncEventArgs>? OpenCustomObjectsDialogRequested;
        public event EventHandler<SelectedObjectChangedEventArgs>? SelectedObjectChanged;
        public event EventHandler<SaveNativeObjectAsExternalDocumentRequestEventArgs>? SaveNativeObjectAsExternalDocumentRequested;

        /// <summary>
        /// Select is how a test makes the host report a newly selected object.
        /// </summary>
        public void Select(CustomObject data) => SelectedObjectChanged?.Invoke(this, new SelectedObjectChangedEventArgs { CustomObjectData = data });

        public Task RequestOpenCustomObjectsDialogAsync() => Task.CompletedTask;

        public Task PlaceNewObjectAsync(CustomObject data)
        {
            Placed.Add(data);
            return Task.CompletedTask;
        }

        public Task SetPreviewOfSelectedObjectAsync(CustomObject data) => Task.CompletedTask;

        public Task WriteSelectedObjectAsync(CustomObject data)
        {
            Written.Add(data);
            return Task.CompletedTask;
        }

        public Task EnterEditToolAsync() => Task.CompletedTask;

        public Task SaveNativeObjectAsExternalDocumentAsync(ICadDocument document, string nativeObjectId, string filepath) => Task.CompletedTask;
    }

    /// <summary>A licence service that gives the product a valid session (itself).</summary>
    internal sealed class ValidSessions : IChaosSessionManager, IProductSession, ILicenseSession
    {
        public event EventHandler<ProductSessionChangedEventArgs>? ProductSessionChanged;
        /// <summary>
        /// Handlers added to LicenseSessionChanged are discarded, so it never reaches a subscriber.
        /// </summary>
        public event EventHandler<LicenseSessionChangedEventArgs>? LicenseSessionChanged { add { } remove { } }
        public ProductId ProductId => ProductId.Eltador;
        public ProductSessionState State => ProductSessionState.Valid;
        public ChaosLicenseError Error => ChaosLicenseError.Authorized;
        /// <summary>
        /// The licence is a commercial one, created once per instance.
        /// </summary>
        public ProductLicense? License { get; } = new() { Type = LicenseType.Commercial, IsCommercial = true };
        public void Dispose() { }

        /// <summary>
        /// For any product id, the double raises ProductSessionChanged with the Engaged state and
        /// returns itself as the session, while State keeps reporting Valid.
        /// </summary>
        public Task<IProductSession> BeginSessionAsync(ProductId productId, CancellationToken cancellationToken)
        {
            ProductSessionChanged?.Invoke(this, new(this, ProductSessionState.Engaged, ProductSessionChangeReason.None));
            return Task.FromResult<IProductSession>(this);
        }

        /// <summary>
        /// The assignment makes session this instance, which is never null, so the method returns
        /// true for every product id.
        /// </summary>
        public bool TryGetLicenseSession(ProductId productId, out ILicenseSession? session) => (session = this) is not null;
    }
}
