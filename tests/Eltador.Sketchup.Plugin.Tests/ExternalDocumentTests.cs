using Eltador.Cad.CustomObjects;
using Eltador.Sketchup.Plugin.CustomObjects;
using Eltador.Sketchup.SketchupApi.NativeImpl;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Tests;

[Collection("Host")]
public class ExternalDocumentTests
{
    [Fact]
    public async Task A_component_saved_as_external_document_is_written_replaced_by_its_proxy_and_rewritten_when_its_file_changes()
    {
        PluginHost.Eval("""
            Sketchup.file_new; m = Sketchup.active_model
            brick = m.materials.add('Brick'); brick.color = Sketchup::Color.new(200, 80, 40)
            leg = m.definitions.add('Leg'); leg.entities.add_face([0, 0, 0], [1, 0, 0], [1, 0, 30])
            chair = m.definitions.add('Chair'); chair.entities.add_face([0, 0, 0], [10, 0, 0], [10, 20, 0]).material = brick
            chair.entities.add_instance(leg, [1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 5, 5, 0, 1])
            m.selection.add(m.entities.add_instance(chair, Geom::Transformation.new))
            """);
        ICadCustomObjects customObjects = PluginHost.Get<ISketchupCustomObjects>();
        var title = System.Text.Json.JsonSerializer.Serialize(Localization.SketchUp.Commands_ExternalDocument_Title);

        // The right click offers the command; the renderer's UI answers its request with the file the user picked.
        var request = await PluginHost.Next<SaveNativeObjectAsExternalDocumentRequestEventArgs>(raised => customObjects.SaveNativeObjectAsExternalDocumentRequested += (_, e) => raised(e),
            () => PluginHost.Eval($"SketchupHost.context_menu.items.find {{ |i| i.menu_text == {title} }}.invoke"));
        Assert.Equal("Chair", request.NameHint);
        var directory = Directory.CreateTempSubdirectory("external-").FullName;
        var path = Path.Combine(directory, "chair.model");
        await customObjects.SaveNativeObjectAsExternalDocumentAsync(request.Document, request.NativeObjectId, path);

        Assert.Equal(["material Brick 200 80 40 255", "face Brick 0.0 0.0 0.0 10.0 0.0 0.0 10.0 20.0 0.0", "face - 5.0 5.0 0.0 6.0 5.0 0.0 6.0 5.0 30.0"], File.ReadAllLines(path));
        const string proxy = "d = Sketchup.active_model.definitions['Chair']; [d.entities.map { |e| e.class.name }.tally, d.bounds.min.to_a, d.bounds.max.to_a].inspect";
        Assert.Equal("""[{"Sketchup::Edge"=>12}, [0.0, 0.0, 0.0], [10.0, 20.0, 30.0]]""", PluginHost.EvalString(proxy));
        Assert.Empty(PluginHost.EvalString("SketchupHost.context_menu.items.map(&:menu_text).inspect").Trim('[', ']'));

        File.WriteAllText(path, "face - 0 0 0 40 0 0 40 50 60\n");
        var deadline = DateTime.UtcNow.AddSeconds(5);
        while (PluginHost.EvalString(proxy) != """[{"Sketchup::Edge"=>12}, [0.0, 0.0, 0.0], [40.0, 50.0, 60.0]]""" && DateTime.UtcNow < deadline)
        {
            await Task.Delay(50);
        }
        Assert.Equal("""[{"Sketchup::Edge"=>12}, [0.0, 0.0, 0.0], [40.0, 50.0, 60.0]]""", PluginHost.EvalString(proxy));
        Directory.Delete(directory, true);
    }

    [Fact]
    public void Opening_a_model_file_off_line_gives_its_definitions_faces_and_materials()
    {
        var path = Path.Combine(Path.GetTempPath(), $"external-{Guid.NewGuid():N}.model");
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
            Assert.Equal(Tuple.Create(new GlmSharp.dvec3(0, 0, 0), new GlmSharp.dvec3(2, 3, 0)), model.Bounds);
            var chair = Assert.Single(model.Definitions());
            Assert.Equal("Chair", chair.Name);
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
        Assert.Equal($"Couldn't load {path}: SU_ERROR_NO_DATA", error.Message);
    }
}
