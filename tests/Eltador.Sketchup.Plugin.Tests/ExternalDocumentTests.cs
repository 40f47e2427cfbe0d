/*
 * Tests that save a component to an external model file from the GUI and load such files with the
 * native loader, driving the plug-in through Ruby code run in the shared host. The first test
 * scripts the save picker with Answers, triggers the context menu command, and checks three
 * things: the file's lines, the component's definition turning into a proxy that matches the
 * file's bounds, and that proxy following later edits of the file. The other two tests read a file
 * straight through SketchupNativeModelLoader and check the error raised for a missing file.
 * Answers builds any interface from a table of lambdas and is reused by MaterialTests.
 */
using System.Reflection;
using Autofac;
using Avalonia;
using Avalonia.Controls.Platform;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Platform.Storage;
using Eltador.Cad.CustomObjects;
using Eltador.Core.Logging;
using Eltador.Gui;
using Eltador.Sketchup.Plugin.CustomObjects;
using Eltador.Sketchup.SketchupApi.NativeImpl;
using Eltador.Sketchup.SketchupApi.Sketchup;

[assembly: AvaloniaTestApplication(typeof(GuiApplication))]

namespace Eltador.Sketchup.Plugin.Tests;

[Collection("Host")]
public class ExternalDocumentTests
{
    [AvaloniaFact]
    public async Task A_component_saved_as_external_document_from_the_UI_is_written_replaced_by_its_proxy_and_rewritten_when_its_file_changes()
    {
        // Chair holds one Brick face and a Leg instance translated by 5, 5 in the array's last
        // row; a chair instance is selected so the context menu command has a component to act on.
        PluginHost.Eval("""
            Sketchup.file_new; m = Sketchup.active_model
            brick = m.materials.add('Brick'); brick.color = Sketchup::Color.new(200, 80, 40)
            leg = m.definitions.add('Leg'); leg.entities.add_face([0, 0, 0], [1, 0, 0], [1, 0, 30])
            chair = m.definitions.add('Chair'); chair.entities.add_face([0, 0, 0], [10, 0, 0], [10, 20, 0]).material = brick
            chair.entities.add_instance(leg, [1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 5, 5, 0, 1])
            m.selection.add(m.entities.add_instance(chair, Geom::Transformation.new))
            """);
        // Serialized as JSON so the title arrives in the Ruby find block as a quoted string
        // literal.
        var title = System.Text.Json.JsonSerializer.Serialize(Localization.SketchUp.Commands_ExternalDocument_Title);
        var directory = Directory.CreateTempSubdirectory("external-").FullName;
        var path = Path.Combine(directory, "chair.model");
        // The renderer's UI as the plug-in's start joins it; its save-file picker answers the file the user picks.
        var suggested = new TaskCompletionSource<string?>();
        // The picker hands the suggested file name to the awaiting test and answers a file whose
        // path is chair.model in the new temporary folder.
        var picker = Answers.Create<IStorageProvider>(new() { ["SaveFilePickerAsync"] = args =>
        {
            suggested.SetResult(((FilePickerSaveOptions)args![0]!).SuggestedFileName);
            return Task.FromResult<IStorageFile?>(Answers.Create<IStorageFile>(new() { ["get_Path"] = _ => new Uri(path) }));
        } });
        // Avalonia's hook for a storage provider of one's own (its registration is hidden from the reference assembly).
        dynamic locator = typeof(AvaloniaLocator).GetProperty("CurrentMutable")!.GetValue(null)!;
        // Any storage provider made through this factory is the scripted picker, so the command's
        // save dialog reaches it.
        locator.Bind<IStorageProviderFactory>().ToConstant(Answers.Create<IStorageProviderFactory>(new() { ["CreateProvider"] = _ => picker }));
        var builder = new ContainerBuilder();
        // GUI container over the plug-in's CAD, logger and custom objects; Subscribe connects its
        // openers to the CAD's requests so the command below can reach the picker.
        builder.RegisterModule(new GuiModule(PluginHost.Plugin.Cad, PluginHost.Get<ILogger>(), PluginHost.Get<ISketchupCustomObjects>()));
        using var ui = builder.Build();
        ui.Resolve<CadRequestOpeners>().Subscribe();

        // The right click offers the command; the UI asks for the file, suggesting the component's name.
        PluginHost.Eval($"SketchupHost.context_menu.items.find {{ |i| i.menu_text == {title} }}.invoke");
        // Bounded to five seconds, so a picker that is never called fails the test instead of
        // hanging it.
        Assert.Equal("Chair", await suggested.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        // The proxy's bounds span both faces: the chair face reaches x 10 and y 20, and the leg
        // face reaches z 30.
        await ProxyBecomes("""[{"Sketchup::Edge"=>12}, [0.0, 0.0, 0.0], [10.0, 20.0, 30.0]]""");

        // The Brick material line carries RGBA 200 80 40 255; the leg face is written with its
        // instance's 5, 5 offset applied and '-' for no material.
        Assert.Equal(["material Brick 200 80 40 255", "face Brick 0.0 0.0 0.0 10.0 0.0 0.0 10.0 20.0 0.0", "face - 5.0 5.0 0.0 6.0 5.0 0.0 6.0 5.0 30.0"], File.ReadAllLines(path));
        // Once the component is saved, the context menu offers no items.
        Assert.Empty(PluginHost.EvalString("SketchupHost.context_menu.items.map(&:menu_text).inspect").Trim('[', ']'));

        // A new single face replaces the file's content; the proxy must follow it to bounds ending
        // at 40, 50, 60.
        File.WriteAllText(path, "face - 0 0 0 40 0 0 40 50 60\n");
        await ProxyBecomes("""[{"Sketchup::Edge"=>12}, [0.0, 0.0, 0.0], [40.0, 50.0, 60.0]]""");
        Directory.Delete(directory, true);

        // Polls every 50 ms for up to five seconds, because the proxy changes after the triggering
        // call returns; the final assert reports the last value if it never matched.
        static async Task ProxyBecomes(string expected)
        {
            const string proxy = "d = Sketchup.active_model.definitions['Chair']; [d.entities.map { |e| e.class.name }.tally, d.bounds.min.to_a, d.bounds.max.to_a].inspect";
            for (var deadline = DateTime.UtcNow.AddSeconds(5); PluginHost.EvalString(proxy) != expected && DateTime.UtcNow < deadline;)
            {
                await Task.Delay(50);
            }
            Assert.Equal(expected, PluginHost.EvalString(proxy));
        }
    }

    [Fact]
    public void Opening_a_model_file_off_line_gives_its_definitions_faces_and_materials()
    {
        var path = Path.Combine(Path.GetTempPath(), $"external-{Guid.NewGuid():N}.model");
        // A material line gives a name and RGBA; a face line gives a material name or '-', then
        // corner triples; faces after a definition line belong to that definition.
        File.WriteAllText(path, """
            material Brick 200 80 40 255
            face Brick 0 0 0 2 0 0 2 3 0
            definition Chair
            face - 0 0 0 1 0 0 1 1 1
            face Brick 0 0 0 0 1 0 0 1 1
            """);
        try
        {
            using var model = new SketchupNativeModelLoader().LoadModel(path);

            Assert.Equal(new[] { "Brick" }, model.Materials.GetAllMaterials().Select(m => m.Name));
            var face = Assert.IsAssignableFrom<IFace>(Assert.Single(model.Entities.ToArray()));
            Assert.Equal("Brick", face.Material?.Name);
            // The bounds cover only the top-level face (0, 0, 0 to 2, 3, 0); the Chair
            // definition's faces don't count.
            Assert.Equal(Tuple.Create(new GlmSharp.dvec3(0, 0, 0), new GlmSharp.dvec3(2, 3, 0)), model.Bounds);
            var chair = Assert.Single(model.Definitions());
            Assert.Equal("Chair", chair.Name);
            // Chair's faces in file order: '-' reads as no material.
            Assert.Equal(new string?[] { null, "Brick" }, chair.Entities.ToArray().Cast<IFace>().Select(f => f.Material?.Name));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void A_missing_file_raises_DocumentLoadException_naming_it()
    {
        var path = Path.Combine(Path.GetTempPath(), $"missing-{Guid.NewGuid():N}.model");

        var error = Assert.Throws<DocumentLoadException>(() => new SketchupNativeModelLoader().LoadModel(path));

        Assert.Equal(path, error.FilePath);
        // The message carries the path and the host's error code.
        Assert.Equal($"Couldn't load {path}: SU_ERROR_NO_DATA", error.Message);
    }

    /// <summary>An interface whose members answer from a table (a property by its getter's name): the test's file picker.</summary>
    public class Answers : DispatchProxy
    {
        /// <summary>
        /// Keyed by the method name DispatchProxy passes: property getters are get_Name and event
        /// subscriptions add_Name.
        /// </summary>
        private Dictionary<string, Func<object?[]?, object?>> _answers = [];

        public static T Create<T>(Dictionary<string, Func<object?[]?, object?>> answers) where T : class
        {
            // DispatchProxy builds the instance itself, so the table can only be set after
            // creation, through a cast to Answers.
            var proxy = DispatchProxy.Create<T, Answers>();
            ((Answers)(object)proxy)._answers = answers;
            return proxy;
        }

        /// <summary>
        /// A member missing from the table throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) => _answers[method!.Name](args);
    }
}
