/*
 * Builds an input tree with one model at its root and one in a Furniture subfolder. It writes a
 * settings file naming the output folder, points XDG_DATA_HOME at the temporary data folder and
 * calls Main. It then reads the output back and checks names, categories and triangle indices.
 * Dispose clears the variable and deletes the folder.
 */
using Eltador.ViewModels.Assets.Cosmos;

namespace Eltador.CustomAssetBatchImporter.Tests;

/// <summary>
/// Runs the batch importer's Main with the editor's settings file in a temporary local data folder,
/// then reads the output folder as the custom asset library does.
/// </summary>
public sealed class BatchImporterTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    [Fact]
    public void AFolderWithTwoAssetsIsImportedIntoTheOutputFolder()
    {
        var output = Path.Combine(_folder, "output");
        Directory.CreateDirectory(Path.Combine(_folder, "data", "Eltador"));
        // Backslashes are doubled so that Windows paths stay valid JSON.
        File.WriteAllText(Path.Combine(_folder, "data", "Eltador", "CustomAssetEditorSettings.json"), $"{{ \"OutputDirectory\": \"{output.Replace("\\", "\\\\")}\" }}");
        var input = Directory.CreateDirectory(Path.Combine(_folder, "input", "Furniture")).Parent!.FullName;
        File.WriteAllText(Path.Combine(input, "Box.obj"), "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nf 1 2 3 4\n");
        // Uses v/vt face references and a negative index, -1 meaning the last vertex read.
        File.WriteAllText(Path.Combine(input, "Furniture", "Chair.obj"), "v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1/1 2/2 -1\n");
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_folder, "data"));

        Assert.Equal(0, CustomAssetBatchImporter.Main([input]));

        var library = new CustomAssetFolder(output);
        var assets = library.ReadAssets();
        Assert.Equal(["Box", "Chair"], assets.Select(asset => asset.Name));
        // The asset at the input root has an empty category name.
        Assert.Equal(["", "Furniture"], assets.Select(library.CategoryName));
        // Box's one-based quad 1 2 3 4 becomes two zero-based triangles, 0 1 2 and 0 2 3.
        Assert.Equal([0, 1, 2, 0, 2, 3], library.GetOutlineAsync(assets[0].AssetId).Result.TriangleIndices);
    }

    [Fact]
    public void NoArgumentReturnsMinusOne()
    {
        Assert.Equal(-1, CustomAssetBatchImporter.Main([]));
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        Directory.Delete(_folder, true);
    }
}
