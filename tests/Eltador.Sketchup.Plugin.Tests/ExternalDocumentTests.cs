using Eltador.Sketchup.SketchupApi.NativeImpl;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Tests;

public class ExternalDocumentTests
{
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
