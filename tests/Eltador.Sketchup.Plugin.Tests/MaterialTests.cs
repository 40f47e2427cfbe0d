/*
 * Tests of the plug-in's materials against materials built in the host with Ruby. They cover
 * reading colours, textures and transparency; writing renderer settings into the model and reading
 * them back; imports and events; and the material library and editor windows. AddMaterialAsync
 * creates host materials, and StoredSettings reads the raw settings record the plug-in keeps in a
 * material's attribute dictionary. LicensedViews builds the GUI container with a session manager
 * that reports a valid commercial session. EditPlainAsync, OpenEditorAsync, PickAsync and
 * WidthBoxAsync open the editor, switch entries and reach the texture width box, waiting each time
 * until the window shows the result.
 */
using Avalonia.VisualTree;
using Autofac;
using Eltador.Cad.Materials;
using Eltador.Endpoints;
using Eltador.License;
using Eltador.License.Services;
using Eltador.ViewModels.MaterialLibrary;
using Eltador.ViewModels.Materials;
using Eltador.ViewModels.Materials.ExchangeableExport;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Tests;

[Collection("Host")]
public class MaterialTests
{
    private static ICadMaterials Materials => PluginHost.Plugin.Cad.Materials;

    private static Eltador.Cad.Documents.ICadDocument Document => PluginHost.Plugin.Cad.Documents.ActiveDocument!;

    /// <summary>A material of the open model: a colour and, when given, a 2×2 BMP texture of these BGRA pixels.</summary>
    private static async Task<ICadMaterial> AddMaterialAsync(string name, string color, string? bgraPixels = null)
    {
        var texture = "";
        if (bgraPixels != null)
        {
            var path = Path.Combine(Path.GetTempPath(), $"eltador-texture-{Guid.NewGuid():N}.bmp");
            // The pixels are a Ruby array expression packed to bytes and saved as a 32-bit 2×2
            // BMP; the file is deleted right after the texture is set, so the material must keep
            // the image itself.
            texture = $"Sketchup::ImageRep.new.set_data(2, 2, 32, 0, ({bgraPixels}).pack('C*')).save_file('{path}'); m.texture = '{path}'; File.delete('{path}');";
        }
        PluginHost.Eval($"m = Sketchup.active_model.materials.add('{name}'); m.color = Sketchup::Color.new({color}); {texture}");
        // Single assumes the name is unique in the model.
        return (await Materials.GetAllMaterialsAsync(Document)).Single(m => m.Name == name);
    }

    /// <summary>A renderer material with a texture file repeating every 0.5 × 0.25 m, turned by the angle.</summary>
    private static Material TextureFileMaterial(string name, string path, double rotationAngle) => new DefaultMaterial
    {
        Name = name,
        Albedo = new TextureAlbedoSettings
        {
            Texture = new ImageTexture
            {
                ImageSource = new FilepathTextureSource { Filepath = path },
                Transformation = Eltador.Materials.Textures.TextureTransformationHelper.GetTransformationDouble(0.5, 0.25, rotationAngle),
            },
            TintColor = (ColorSource)dvec3.Ones,
        },
        Reflection = new FullReflectionSettings { Roughness = new PlainRoughnessSettings { Roughness = 0.5 }, Specular = 0.5 },
    };

    private static string StoredSettings(string name) =>
        PluginHost.EvalString($"Sketchup.active_model.materials['{name}'].attribute_dictionary('Eltador.Material').to_h['MaterialData'].to_s");

    [Fact]
    public async Task A_host_material_reads_with_its_colour_and_its_texture()
    {
        PluginHost.Eval("Sketchup.file_new");
        var plain = await AddMaterialAsync("Paint", "255, 128, 0");
        var textured = await AddMaterialAsync("Brick", "200, 100, 50", "[50, 100, 200, 255] * 4");

        var paint = await plain.ReadAsync();
        var brick = await textured.ReadAsync();

        var color = (ExplicitColor)((ColorAlbedoSettings)paint.Albedo!).Color!;
        // The host's 8-bit channels come back divided by 255, so 128 becomes 128/255.
        Assert.Equal(new dvec3(1, 128 / 255.0, 0), color.Color);
        var image = (BitmapTextureSource)((ImageTexture)((TextureAlbedoSettings)brick.Albedo!).Texture!).ImageSource!;
        Assert.Equal((2, 2), (image.PixelWidth, image.PixelHeight));
        // The BGRA bytes come back unchanged.
        Assert.Equal(Enumerable.Repeat<byte[]>([50, 100, 200, 255], 4).SelectMany(b => b), image.Bitmap);
        Assert.Equal("Brick", brick.Name);
    }

    [Fact]
    public async Task A_texture_with_transparent_pixels_becomes_an_alpha_mask()
    {
        PluginHost.Eval("Sketchup.file_new");
        // Stencil alternates an opaque and a fully transparent pixel; Stone is opaque everywhere,
        // so it gets no transparency at all.
        var stencil = await AddMaterialAsync("Stencil", "0, 255, 0", "[0, 255, 0, 255, 0, 0, 0, 0] * 2");
        var opaque = await AddMaterialAsync("Stone", "0, 255, 0", "[0, 255, 0, 255] * 4");

        var mask = Assert.IsType<MaskTextureTransparencySettings>(((DefaultMaterial)await stencil.ReadAsync()).Transparency);
        Assert.Equal(SlotSource.OpacityTexture, mask.MaskTexture!.Slot);
        Assert.Null(((DefaultMaterial)await opaque.ReadAsync()).Transparency);
    }

    [Fact]
    public async Task Settings_written_to_the_model_read_back_equal()
    {
        PluginHost.Eval("Sketchup.file_new");
        var material = await AddMaterialAsync("Lacquer", "255, 255, 255");
        var reflection = new FullReflectionSettings { Roughness = new PlainRoughnessSettings { Roughness = 0.25 }, Metallic = 0.5, Specular = 0.4 };

        await material.WriteAsync(new ClearcoatMaterial
        {
            Name = "Lacquer",
            Albedo = new ColorAlbedoSettings { Color = (ColorSource)new dvec3(0.2, 0.4, 0.6) },
            Reflection = reflection,
        });
        var read = Assert.IsType<ClearcoatMaterial>(await material.ReadAsync());

        // The reflection settings come back equal to the ones written.
        Assert.Equal(reflection, read.Reflection);
        var color = ((ExplicitColor)((ColorAlbedoSettings)read.Albedo!).Color!).Color;
        Assert.Equal(0.2, color.x, 2);
        Assert.Equal(0.4, color.y, 2);
        Assert.Equal(0.6, color.z, 2);
        // Written records carry version 5.
        Assert.Contains("Version=\"5\"", StoredSettings("Lacquer"));
    }

    [Fact]
    public async Task An_older_settings_record_upgrades_when_the_material_is_selected()
    {
        PluginHost.Eval("Sketchup.file_new");
        await AddMaterialAsync("Lawn", "0, 200, 0");
        // A version 1 grass record, its height 25 and variation 5 in the old record's units.
        PluginHost.Eval("Sketchup.active_model.materials['Lawn'].attribute_dictionary('Eltador.Material', true)['MaterialData'] = " +
                        "'<SketchupMaterial Version=\"1\"><Type>GRASS</Type><GrassParameters><Height>25</Height><HeightVariation>5</HeightVariation></GrassParameters></SketchupMaterial>'");
        var lawn = (await Materials.GetAllMaterialsAsync(Document)).Single(m => m.Name == "Lawn");

        var grass = Assert.IsType<GrassMaterial>(await lawn.ReadAsync());
        // Reading alone doesn't rewrite the record; selecting the material stores the upgraded
        // one.
        await Materials.SelectMaterialAsync(lawn);

        // The old height and variation read as a tenth of their stored values.
        Assert.Equal(new GrassSettings { Height = 2.5, HeightVariation = 0.5 }, grass.GrassSettings);
        var stored = StoredSettings("Lawn");
        Assert.Contains("Version=\"5\"", stored);
        // The upgraded record keeps the old version number in SketchupMaterialVersion.
        Assert.Contains("SketchupMaterialVersion=\"1\"", stored);
        Assert.Contains("<Height>2.5</Height>", stored);
    }

    [Fact]
    public async Task An_imported_material_appears_in_the_host_with_its_settings_and_a_second_import_overwrites_it()
    {
        PluginHost.Eval("Sketchup.file_new");
        var added = new List<string>();
        EventHandler<MaterialAddedEventArgs> onAdded = (_, e) => added.Add(e.Material.Name);
        Materials.MaterialAdded += onAdded;
        try
        {
            // Sanitizing shortens the padded name to 29990 characters.
            var name = await Materials.SanitizeMaterialNameAsync("Oak" + new string(' ', 30000));
            var (first, firstResult) = await Materials.ImportMaterialAsync(Document, name, new DefaultMaterial
            {
                Name = "Oak",
                Albedo = new ColorAlbedoSettings { Color = (ColorSource)new dvec3(0.5, 0.25, 0.1) },
                Reflection = new FullReflectionSettings { Roughness = new PlainRoughnessSettings { Roughness = 0.7 }, Specular = 0.5 },
            });
            // The second import uses the same name in upper case and a glass material; it lands on
            // the first material and reports SAME_NAME_EXISTS.
            var (second, secondResult) = await Materials.ImportMaterialAsync(Document, name.ToUpperInvariant(), new GlassMaterial
            {
                Name = "Oak",
                Albedo = new ColorAlbedoSettings { Color = (ColorSource)new dvec3(0.9, 0.9, 0.9) },
                Reflection = new BasicReflectionSettings { Roughness = new PlainRoughnessSettings { Roughness = 0 }, Specular = 0.5 },
                Transparency = new AlphaTransparencySettings { Opacity = 0.2, RefractiveIndex = 1.5, TintColor = (ColorSource)dvec3.Ones },
            });

            Assert.Equal(29990, name.Length);
            Assert.Equal((MaterialImportResult.SUCCEEDED, MaterialImportResult.SAME_NAME_EXISTS), (firstResult, secondResult));
            Assert.Same(first, second);
            // MaterialAdded fires for the first import only.
            Assert.Equal([name], added);
            Assert.Equal([first], await Materials.GetAllMaterialsAsync(Document));
            Assert.Equal("1", PluginHost.EvalString("Sketchup.active_model.materials.length.to_s"));
            // The imported material becomes the host's current one.
            Assert.Equal(name, PluginHost.EvalString("Sketchup.active_model.materials.current.name"));
            // The second import's glass settings replace the first import's record.
            Assert.Contains("GLASS", StoredSettings(name));
            Assert.IsType<GlassMaterial>(await second.ReadAsync());
            // Validating the name in lower case still finds the one existing material.
            Assert.Equal(new MaterialNameValidationResult { IsNameValid = true, NumberOfNameDuplicates = 1 },
                await Materials.ValidateMaterialNameAsync(Document, name.ToLowerInvariant()));
        }
        finally
        {
            Materials.MaterialAdded -= onAdded;
        }
    }

    [Fact]
    public async Task Host_changes_raise_the_material_events()
    {
        PluginHost.Eval("Sketchup.file_new");
        var events = new List<string>();
        EventHandler<MaterialAddedEventArgs> added = (_, e) => events.Add($"added {e.Material.Name}");
        EventHandler<MaterialChangedEventArgs> changed = (_, e) => events.Add($"changed {e.Material.Name} {e.Material.Preview.Color}");
        EventHandler<SelectedMaterialChangedEventArgs> selected = (_, e) => events.Add($"selected {e.SelectedMaterial?.Name}");
        EventHandler<MaterialRemovedEventArgs> removed = (_, e) => events.Add($"removed {e.Material.Name}");
        Materials.MaterialAdded += added;
        Materials.MaterialChanged += changed;
        Materials.SelectedMaterialChanged += selected;
        Materials.MaterialRemoved += removed;
        try
        {
            // Add, colour, select and remove in one Ruby line; the events arrive in that order,
            // the change carrying the new preview colour.
            PluginHost.Eval("ms = Sketchup.active_model.materials; m = ms.add('Pane'); m.color = Sketchup::Color.new(255, 0, 0); ms.current = m; ms.remove(m)");

            Assert.Equal(["added Pane", $"changed Pane {new dvec3(1, 0, 0)}", "selected Pane", "removed Pane"], events);
        }
        finally
        {
            Materials.MaterialAdded -= added;
            Materials.MaterialChanged -= changed;
            Materials.SelectedMaterialChanged -= selected;
            Materials.MaterialRemoved -= removed;
        }
    }

    [Fact]
    public async Task A_normal_texture_whose_file_is_gone_is_kept_embedded_and_written_to_a_temporary_file()
    {
        PluginHost.Eval("Sketchup.file_new");
        var material = await AddMaterialAsync("Plaster", "230, 230, 230");
        var bmp = Path.Combine(Path.GetTempPath(), $"eltador-normal-{Guid.NewGuid():N}.bmp");
        // A 24-bit 2×2 BMP whose rows carry two padding bytes; only its bytes are kept, and
        // deleting the file leaves the texture's file name pointing at nothing.
        PluginHost.Eval($"Sketchup::ImageRep.new.set_data(2, 2, 24, 2, (([128, 128, 255] * 2 + [0, 0]) * 2).pack('C*')).save_file('{bmp}')");
        var content = File.ReadAllBytes(bmp);
        File.Delete(bmp);

        await material.WriteAsync(new DefaultMaterial
        {
            Name = "Plaster",
            Albedo = new ColorAlbedoSettings { Color = (ColorSource)new dvec3(0.9, 0.9, 0.9) },
            Height = new NormalHeightSettings
            {
                Intensity = 0.5,
                NormalTexture = new ImageTexture { ImageSource = new FileContentTextureSource { Content = content, ImageType = BitmapEncoding.BMP, FilenameHint = bmp } },
            },
            Reflection = new FullReflectionSettings { Roughness = new PlainRoughnessSettings { Roughness = 0.8 }, Specular = 0.5 },
        });
        var normal = Assert.IsType<NormalHeightSettings>((await material.ReadAsync()).Height);

        Assert.Equal(0.5, normal.Intensity, 6);
        Assert.NotNull(normal.NormalTexture!.ImageSource);
        // The host's normal texture is a file with the same name, written from the embedded bytes.
        var hostPath = PluginHost.EvalString("Sketchup.active_model.materials['Plaster'].normal_texture.filename");
        Assert.Equal(Path.GetFileName(bmp), Path.GetFileName(hostPath));
        Assert.Equal(content, File.ReadAllBytes(hostPath));
        // The image bytes are kept as Base64 in one of the material's attribute dictionaries.
        Assert.Contains(Convert.ToBase64String(content), PluginHost.EvalString(
            "Sketchup.active_model.materials['Plaster'].attribute_dictionaries.map { |d| d.to_h.values.join }.join"));
    }

    [Fact]
    public async Task A_plain_roughness_written_over_a_roughness_texture_reads_back_as_written()
    {
        PluginHost.Eval("Sketchup.file_new");
        var material = await AddMaterialAsync("Slate", "90, 90, 100");
        var bmp = Path.Combine(Directory.CreateTempSubdirectory().FullName, "rough.bmp");
        PluginHost.Eval($"Sketchup::ImageRep.new.set_data(2, 2, 32, 0, ([60, 60, 60, 255] * 4).pack('C*')).save_file('{bmp}')");
        DefaultMaterial Slate(RoughnessSettings roughness) => new() { Name = "Slate", Reflection = new FullReflectionSettings { Roughness = roughness, Specular = 0.5 } };

        // A roughness texture with fallback 0.9 is written first, so the plain write must replace
        // the texture, not fill its fallback.
        await material.WriteAsync(Slate(new TextureRoughnessSettings { RoughnessTexture = new ImageTexture { ImageSource = new FilepathTextureSource { Filepath = bmp } }, RoughnessFallback = 0.9 }));
        Assert.IsType<TextureRoughnessSettings>(((DefaultMaterial)await material.ReadAsync()).Reflection!.Roughness);
        await material.WriteAsync(Slate(new PlainRoughnessSettings { Roughness = 0.9 }));

        Assert.Equal(0.9, Assert.IsType<PlainRoughnessSettings>(((DefaultMaterial)await material.ReadAsync()).Reflection!.Roughness).Roughness, 6);
    }

    [Fact]
    public async Task A_texture_file_imported_with_its_size_and_turn_reads_back_with_them()
    {
        PluginHost.Eval("Sketchup.file_new");
        var bmp = Path.Combine(Path.GetTempPath(), $"eltador-albedo-{Guid.NewGuid():N}.bmp");
        PluginHost.Eval($"Sketchup::ImageRep.new.set_data(2, 2, 32, 0, ([10, 20, 30, 255] * 4).pack('C*')).save_file('{bmp}')");
        try
        {
            // Imported with 0.5 × 0.25 m repeats turned by 30 degrees.
            var (material, _) = await Materials.ImportMaterialAsync(Document, "Parquet", TextureFileMaterial("Parquet", bmp, rotationAngle: 30));
            var texture = (ImageTexture)((TextureAlbedoSettings)(await material.ReadAsync()).Albedo!).Texture!;

            // Decomposing the stored transformation must give back the size and turn.
            var size = Eltador.Materials.Textures.TextureTransformationHelper.DecomposeTransformation(((ExplicitTransformation)texture.Transformation!).Transformation);
            Assert.Equal(0.5, size.Width, 6);
            Assert.Equal(0.25, size.Height, 6);
            Assert.Equal(30, size.RotationAngle, 6);
            // The host texture uses the picked file itself.
            Assert.Equal(bmp, PluginHost.EvalString("Sketchup.active_model.materials['Parquet'].texture.filename"));
        }
        finally
        {
            File.Delete(bmp);
        }
    }

    [Fact]
    public async Task A_texture_file_that_is_gone_leaves_the_imported_material_without_a_texture()
    {
        PluginHost.Eval("Sketchup.file_new");
        var bmp = Path.Combine(Path.GetTempPath(), $"eltador-gone-{Guid.NewGuid():N}.bmp");
        // The texture file was never created.
        var (material, _) = await Materials.ImportMaterialAsync(Document, "Gone", TextureFileMaterial("Gone", bmp, rotationAngle: 0));

        Assert.IsType<ColorAlbedoSettings>((await material.ReadAsync()).Albedo);
        // The host material is left with no texture.
        Assert.Equal("nil", PluginHost.EvalString("Sketchup.active_model.materials['Gone'].texture.inspect"));
    }

    [Fact]
    public async Task Selecting_a_library_material_outside_the_model_gives_its_preview()
    {
        PluginHost.Eval("Sketchup.file_new");

        // The material is made outside the model's collection, its colour set through the instance
        // variable, then made current.
        var args = await PluginHost.Next<SelectedMaterialChangedEventArgs>(raised => Materials.SelectedMaterialChanged += (_, e) => raised(e),
            () => PluginHost.Eval("m = Sketchup::Material.new(nil, nil, 'Library red'); m.instance_variable_set(:@color, Sketchup::Color.new(255, 0, 0)); Sketchup.active_model.materials.current = m"));

        Assert.Equal("Library red", args.SelectedMaterial!.Name);
        // A material outside the model has no document, and reading it is refused.
        Assert.Null(args.SelectedMaterial.Document);
        Assert.Equal(new dvec3(1, 0, 0), args.SelectedMaterial.Preview.Color);
        await Assert.ThrowsAsync<NotSupportedException>(() => args.SelectedMaterial.ReadAsync());
    }

    /// <summary>The views on the plug-in's CAD, opening its requests; the licence server gives a valid session (its stand-in refuses), so they import.</summary>
    private static IContainer LicensedViews(Action<ContainerBuilder>? register = null)
    {
        // The session always reports Valid, Authorized and a commercial licence.
        EventHandler<ProductSessionChangedEventArgs>? sessionChanged = null;
        var session = ExternalDocumentTests.Answers.Create<IProductSession>(new()
        {
            ["get_ProductId"] = _ => ProductId.Eltador, ["get_State"] = _ => ProductSessionState.Valid, ["get_Error"] = _ => ChaosLicenseError.Authorized,
            ["get_License"] = _ => new ProductLicense { Type = LicenseType.Commercial, IsCommercial = true }, ["Dispose"] = _ => null,
        });
        // Subscribing stores the handler so BeginSessionAsync can raise Engaged before returning
        // the session; there is never a licence session.
        var sessions = ExternalDocumentTests.Answers.Create<IChaosSessionManager>(new()
        {
            ["add_ProductSessionChanged"] = args => sessionChanged += (EventHandler<ProductSessionChangedEventArgs>)args![0]!,
            ["add_LicenseSessionChanged"] = _ => null,
            ["BeginSessionAsync"] = _ => { sessionChanged?.Invoke(null, new(session, ProductSessionState.Engaged, default)); return Task.FromResult(session); },
            ["TryGetLicenseSession"] = _ => false,
        });
        var builder = new ContainerBuilder();
        // This GUI module is built without custom objects.
        builder.RegisterModule(new Eltador.Gui.GuiModule(PluginHost.Plugin.Cad, PluginHost.Get<Eltador.Core.Logging.ILogger>()));
        // Extra registrations come before the session manager, which is registered last, so
        // Autofac resolves it over any other.
        register?.Invoke(builder);
        builder.RegisterInstance(sessions);
        var ui = builder.Build();
        ui.Resolve<Eltador.Gui.CadRequestOpeners>().Subscribe();
        // Resolved only to create the guard inside the container; the instance isn't kept.
        ui.Resolve<Eltador.ViewModels.ActiveLicenseGuard>();
        // The caller disposes the container.
        return ui;
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task A_library_material_imported_from_the_web_services_stand_in_reaches_the_model_with_its_colour()
    {
        PluginHost.Eval("Sketchup.file_new");
        // Port 0 lets the system pick a free port; BaseAddress gives the one chosen.
        await using var server = await WebServicesStandIn.StandInServer.StartAsync("http://127.0.0.1:0");
        // The endpoints point the library at the local server.
        using var ui = LicensedViews(b => b.RegisterInstance(new WebServicesEndpoints(EndpointType.Production, server.BaseAddress.ToString())).As<IWebServiceEndpoints>());

        Eltador.Views.MaterialLibrary.MaterialLibraryWindow? window = null;
        // Records the library window when it opens; disposing the subscription removes the
        // handler.
        using var opened = Avalonia.Controls.Window.WindowOpenedEvent.AddClassHandler<Eltador.Views.MaterialLibrary.MaterialLibraryWindow>((w, _) => window = w);

        await Materials.RequestOpenMaterialLibraryAsync();
        await PluginHost.Until(() => window?.DataContext is MaterialLibraryViewModel);
        var marble = new Guid("61000000-0000-0000-0000-000000000003");
        // The confirmation callback always answers true.
        await ((MaterialLibraryViewModel)window!.DataContext!).ImportSingleMaterial(marble, CancellationToken.None, _ => Task.FromResult(true), true);

        Assert.Equal("[230, 230, 224]", PluginHost.EvalString("c = Sketchup.active_model.materials['Polished Marble'].color; [c.red, c.green, c.blue].inspect"));
        window.Close();
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task A_batch_import_in_the_editor_leaves_each_package_in_the_model_and_the_editor_shows_the_model_s_values()
    {
        // Plain is current, so the editor opens on it.
        PluginHost.Eval("Sketchup.file_new; ms = Sketchup.active_model.materials; ms.current = ms.add('Plain')");
        var folder = Directory.CreateTempSubdirectory().FullName;
        var glass = Path.Combine(folder, "Pane.matpkg");
        var carpet = Path.Combine(folder, "Rug.matpkg");
        var reflection = new BasicReflectionSettings { Roughness = new PlainRoughnessSettings { Roughness = 0.5 }, Specular = 0.5 };
        await MaterialPackage.WriteAsync(new GlassMaterial
        {
            Reflection = reflection,
            Albedo = new ColorAlbedoSettings { Color = (ColorSource)(new dvec3(0x4F, 0x7C, 0x8A) / 255) },
            Transparency = new AlphaTransparencySettings { Opacity = 0.2, RefractiveIndex = 1.5, TintColor = (ColorSource)dvec3.Ones },
        }, glass);
        await MaterialPackage.WriteAsync(new CarpetMaterial { Reflection = reflection, Albedo = new ColorAlbedoSettings { Color = (ColorSource)new dvec3(0.6, 0.2, 0.1) }, CarpetSettings = new CarpetSettings() }, carpet);
        using var ui = LicensedViews();
        var (window, editor) = await OpenEditorAsync();
        // As the batch import goes: each package under its file's name, the last one over the material being edited.
        var logged = PluginHost.Log.Length;
        foreach (var (package, name) in new[] { (glass, "Pane"), (carpet, "Rug"), (glass, "Rug") })
        {
            await editor.TryImportMaterialAsync(package, name, _ => true);
            // Each import waits for the editor's switch to finish before the next begins.
            await editor.MaterialEditorModel.SwitchTask;
        }
        // The editor updates after the loop, so this waits until it shows the glass type.
        await PluginHost.Until(() => editor.MaterialEditorModel.Editor?.Type.ActiveValue == MaterialType.Glass);

        Assert.Equal(["Plain", "Pane", "Rug"], editor.MaterialListModel.MaterialEntries.Select(e => e.Name));
        // No log line since the mark may contain this text.
        Assert.DoesNotContain("not in cache", PluginHost.Log[logged..]);
        Assert.Equal("[79, 124, 138]", PluginHost.EvalString("c = Sketchup.active_model.materials['Pane'].color; [c.red, c.green, c.blue].inspect"));
        // The third import put the glass package over Rug, which the editor is showing.
        Assert.Equal(("Rug", MaterialType.Glass), (editor.MaterialEditorModel.Editor!.Material.Name, editor.MaterialEditorModel.Editor.Type.ActiveValue));
        window.Close();
        Directory.Delete(folder, true);
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task A_textured_material_exported_and_imported_again_gets_its_image_from_the_package()
    {
        PluginHost.Eval("Sketchup.file_new");
        await AddMaterialAsync("Brick", "200, 100, 50", "[50, 100, 200, 255] * 4");
        PluginHost.Eval("ms = Sketchup.active_model.materials; ms.current = ms['Brick']");
        var folder = Directory.CreateTempSubdirectory().FullName;
        using var ui = LicensedViews();
        // Textures of imported packages are written into the temporary folder.
        ui.Resolve<Eltador.EltadorSettings.ISettingsDataProvider>().CurrentSettingsData.SetValue<Eltador.EltadorSettings.Setting.ImportedTexturesPath, string>(folder);
        var (window, editor) = await OpenEditorAsync();
        var package = Path.Combine(folder, "Brick.matpkg");

        await editor.ExportMaterialAsync(package);
        // The export writes the package and the import reads it back under a new name.
        await editor.TryImportMaterialAsync(package, "Copy", _ => true);

        // The copy's texture file sits in the imported textures folder.
        Assert.Equal(folder, Path.GetDirectoryName(PluginHost.EvalString("Sketchup.active_model.materials['Copy'].texture.filename")));
        // The first eight bytes are the first two BGRA pixels of the original image.
        Assert.Equal("[50, 100, 200, 255, 50, 100, 200, 255]", PluginHost.EvalString("Sketchup.active_model.materials['Copy'].texture.image_rep.data.unpack('C8').inspect"));
        window.Close();
        Directory.Delete(folder, true);
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task A_png_picked_for_the_albedo_with_a_width_set_in_its_texture_settings_reaches_the_host_material()
    {
        var png = ImageFile("dots.png", SkiaSharp.SKEncodedImageFormat.Png);
        var (ui, window, editor) = await EditPlainAsync();
        using var views = ui;
        var albedo = editor.MaterialEditorModel.Editor!.Albedo!.DiffuseTexture;

        // After the texture is picked, the width box is set to 2.
        await albedo.SetTextureInteractivelyAsync(png, null, CancellationToken.None);
        (await WidthBoxAsync(window, albedo)).Value = 2;
        // Picking another entry saves Plain to the host.
        await PickAsync(editor, "Other");

        // The host texture is the png itself, 3 × 2 pixels, 78.74 host units wide, which is 2 m at
        // 39.37 per metre.
        Assert.Equal($"[\"{png}\", 3, 2, 78.74]", PluginHost.EvalString("t = Sketchup.active_model.materials['Plain'].texture; [t.filename, t.image_width, t.image_height, t.width.round(2)].inspect"));
        window.Close();
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task A_texture_width_of_0_shows_the_box_s_error_and_the_host_keeps_the_last_width()
    {
        var (ui, window, editor) = await EditPlainAsync();
        using var views = ui;
        var albedo = editor.MaterialEditorModel.Editor!.Albedo!.DiffuseTexture;
        await albedo.SetTextureInteractivelyAsync(ImageFile("dots.png", SkiaSharp.SKEncodedImageFormat.Png), null, CancellationToken.None);
        var width = await WidthBoxAsync(window, albedo);

        width.Value = 2;
        // A width of 0 is refused by the box's validation.
        width.Value = 0;
        Assert.True(Avalonia.Controls.DataValidationErrors.GetHasErrors(width));
        await PickAsync(editor, "Other");

        // The host keeps the width from the last valid value, 2 m.
        Assert.Equal("78.74", PluginHost.EvalString("Sketchup.active_model.materials['Plain'].texture.width.round(2).to_s"));
        window.Close();
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task A_default_material_edited_in_the_editor_keeps_its_metallic()
    {
        // Plain starts metallic, with a metallic factor of 1.
        var (ui, window, editor) = await EditPlainAsync("ms['Plain'].metalness_enabled = true; ms['Plain'].metallic_factor = 1");
        using var views = ui;

        // Only the colour is edited; saving must not drop the metallic.
        editor.MaterialEditorModel.Editor!.Albedo!.DiffuseColor.Value = new dvec3(0.8, 0.6, 0.2);
        await PickAsync(editor, "Other");

        var plain = (await Materials.GetAllMaterialsAsync(Document)).Single(m => m.Name == "Plain");
        Assert.Equal(1, ((DefaultMaterial)await plain.ReadAsync()).Reflection!.Metallic, 6);
        window.Close();
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task A_height_map_picked_in_the_editor_leaves_the_albedo_without_texture()
    {
        var (ui, window, editor) = await EditPlainAsync();
        using var views = ui;
        var bmp = Path.Combine(Directory.CreateTempSubdirectory().FullName, "bumps.bmp");
        PluginHost.Eval($"Sketchup::ImageRep.new.set_data(2, 2, 32, 0, ([9, 8, 7, 255] * 4).pack('C*')).save_file('{bmp}')");

        await editor.MaterialEditorModel.Editor!.Bump!.Texture.SetTextureInteractivelyAsync(bmp, null, CancellationToken.None);
        await PickAsync(editor, "Other");

        // The height map goes to the host's normal texture, and the colour texture stays nil.
        Assert.Equal($"[nil, \"{bmp}\"]", PluginHost.EvalString("m = Sketchup.active_model.materials['Plain']; [m.texture, m.normal_texture&.filename].inspect"));
        // The stored record holds no albedo texture entry either.
        Assert.DoesNotContain("DiffuseTexture", StoredSettings("Plain"));
        window.Close();
    }

    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task After_a_failed_write_the_editor_tells_it_and_shows_the_next_picked_entry()
    {
        // An image the editor shows but the host refuses: WebP under a PNG name.
        var webp = ImageFile("fake.png", SkiaSharp.SKEncodedImageFormat.Webp);
        var (ui, window, editor) = await EditPlainAsync();
        using var views = ui;
        var told = new List<string?>();
        // Records the title of every window that opens, to find the failure message.
        using var opened = Avalonia.Controls.Window.WindowOpenedEvent.AddClassHandler<Avalonia.Controls.Window>((w, _) => told.Add(w.Title));

        await editor.MaterialEditorModel.Editor!.Albedo!.DiffuseTexture.SetTextureInteractivelyAsync(webp, null, CancellationToken.None);
        await PickAsync(editor, "Other");

        // The failed save doesn't stop the editor from moving to Other.
        Assert.Equal("Other", editor.MaterialEditorModel.Editor!.Material.Name);
        Assert.Contains(Eltador.Localization.MaterialEditor.Save_Failed_Title, told);
        window.Close();
    }

    /// <summary>A new model with the materials Plain, the current one, and Other, set up further by the Ruby code given, and the editor opened on Plain under a valid licence session.</summary>
    private static async Task<(IContainer Ui, Avalonia.Controls.Window Window, MaterialEditorWindowViewModel Editor)> EditPlainAsync(string setup = "")
    {
        // The Ruby setup runs after both materials exist, so it can refer to ms['Plain'].
        PluginHost.Eval($"Sketchup.file_new; ms = Sketchup.active_model.materials; ms.current = ms.add('Plain'); ms.add('Other'); {setup}");
        var ui = LicensedViews();
        var (window, editor) = await OpenEditorAsync();
        return (ui, window, editor);
    }

    /// <summary>Opens the slot's texture settings from the editor's texture row button and gives their width box.</summary>
    private static async Task<Avalonia.Controls.NumericUpDown> WidthBoxAsync(Avalonia.Controls.Window window, Eltador.ViewModels.Materials.Textures.TextureSlotBase slot)
    {
        // Runs the command of the first material editor control in the window.
        window.GetVisualDescendants().OfType<Eltador.Views.Materials.MaterialEditor>().First().EditTextureSlotCommand.Execute(slot);
        Avalonia.Controls.NumericUpDown? width = null;
        // The box exists only once the settings are shown, so this polls for a visible one by
        // name.
        await PluginHost.Until(() => (width = window.GetVisualDescendants().OfType<Avalonia.Controls.NumericUpDown>().FirstOrDefault(n => n.Name == "WidthInputUpDown" && n.IsEffectivelyVisible)) != null);
        return width!;
    }

    /// <summary>A 3 × 2 orange image file of the format under the name, in a new folder.</summary>
    private static string ImageFile(string name, SkiaSharp.SKEncodedImageFormat format)
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
        using var bitmap = new SkiaSharp.SKBitmap(3, 2);
        // Every pixel orange; quality 100 is passed to the encoder.
        bitmap.Erase(SkiaSharp.SKColors.Orange);
        using var data = bitmap.Encode(format, 100);
        File.WriteAllBytes(path, data.ToArray());
        return path;
    }

    /// <summary>Picks the material in the editor's list, as a click does, and waits until the editor shows it.</summary>
    private static async Task PickAsync(MaterialEditorWindowViewModel editor, string name)
    {
        // Selecting the entry starts the editor's switch, as a click would.
        editor.MaterialListModel.SelectEntry(editor.MaterialListModel.MaterialEntries.Single(e => e.Name == name));
        await editor.MaterialEditorModel.SwitchTask;
        // SwitchTask alone may finish before the editor shows the entry, so the name is checked as
        // well.
        await PluginHost.Until(() => editor.MaterialEditorModel.Editor?.Material.Name == name);
    }

    /// <summary>Opens the material editor from the toolbar, as a user does, and waits until it edits.</summary>
    private static async Task<(Avalonia.Controls.Window Window, MaterialEditorWindowViewModel Editor)> OpenEditorAsync()
    {
        Eltador.Views.Materials.MaterialEditorWindow? window = null;
        using var opened = Avalonia.Controls.Window.WindowOpenedEvent.AddClassHandler<Eltador.Views.Materials.MaterialEditorWindow>((w, _) => window = w);
        PluginHost.Click(Eltador.Localization.Commands.MaterialEditor_Title);
        // Waits until the window's view model exists and editing is enabled, not just until the
        // window is open.
        await PluginHost.Until(() => window?.DataContext is MaterialEditorWindowViewModel { MaterialEditorModel.MaterialEditingEnabled: true });
        return (window!, (MaterialEditorWindowViewModel)window!.DataContext!);
    }
}
