/*
 * Command-line batch import for custom assets. It checks that the input folder exists, loads the
 * editor settings to find the output folder, and collects every .obj file under the input folder,
 * subfolders included; each of these three failures prints to standard error and returns -1. Each
 * model is parsed into vertex coordinates and triangle indices, given a new Id, a name, a category
 * and a creation time, and written out with its .png thumbnail when one is present. A parse error
 * throws out of the loop, and the models before it are already written. Success returns 0.
 */
using System.Globalization;
using Eltador.Core;
using Eltador.FileSystem;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.Views.CustomAssetEditor.Settings;

namespace Eltador.CustomAssetEditor;

/// <summary>
/// The custom asset editor's batch import: every <c>.obj</c> model of a folder (and its subfolders)
/// becomes a custom asset in the editor's output folder (CustomAssetEditorSettings.json), in the
/// layout the asset library reads. A subfolder's name is the asset's category; a <c>.png</c> of the
/// model's name beside it is its thumbnail.
/// </summary>
public static class App
{
    public const string ModelExtension = ".obj";

    public static int RunCommandLineBatchImport(string directory)
    {
        if (!Directory.Exists(directory))
        {
            Console.Error.WriteLine($"The folder {directory} does not exist.");
            return -1;
        }

        var settingsManager = new CustomAssetSettingsManager(new NativeFileSystemProvider(new EmptyLogger()), new ApplicationDirectories());
        var outputDirectory = settingsManager.Load().OutputDirectory;
        if (string.IsNullOrEmpty(outputDirectory))
        {
            Console.Error.WriteLine("The custom asset editor has no output folder set.");
            return -1;
        }

        // The search pattern matches the extension in every subfolder of the input folder.
        var models = Directory.GetFiles(directory, "*" + ModelExtension, SearchOption.AllDirectories);
        if (models.Length == 0)
        {
            Console.Error.WriteLine($"The folder {directory} holds no {ModelExtension} models.");
            return -1;
        }

        foreach (var model in models)
        {
            var folder = Path.GetDirectoryName(model)!;
            // The thumbnail is the model path with its extension swapped, so Trees/oak.obj looks
            // for Trees/oak.png.
            var thumbnail = Path.ChangeExtension(model, ".png");
            var (points, triangles) = ReadModel(model);
            // Models directly in the input folder get a null category; deeper ones take the name
            // of their immediate folder only, so root/Trees/Pine/a.obj gets "Pine". Both paths are
            // compared as full paths, so relative input or a trailing separator still matches.
            var record = new CustomAssetRecord
            {
                Id = Guid.NewGuid(),
                Name = Path.GetFileNameWithoutExtension(model),
                Category = Path.GetFullPath(folder) == Path.GetFullPath(directory) ? null : Path.GetFileName(folder),
                Created = DateTimeOffset.UtcNow,
                Points = points,
                Triangles = triangles,
            };
            CustomAssetFolder.WriteAsset(outputDirectory, record, File.Exists(thumbnail) ? File.ReadAllBytes(thumbnail) : null);
            Console.WriteLine($"Imported {model}");
        }

        return 0;
    }

    /// <summary>The model's vertices and its faces split into triangles (OBJ indices start at 1; negative ones count back).</summary>
    private static (float[][] Points, int[] Triangles) ReadModel(string path)
    {
        var points = new List<float[]>();
        var triangles = new List<int>();
        foreach (var line in File.ReadLines(path))
        {
            // A null separator array splits on any whitespace, and empty entries are dropped, so
            // runs of spaces or tabs count as one separator.
            var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // A vertex line needs three coordinates; any further values on it are ignored.
            if (parts.Length >= 4 && parts[0] == "v")
            {
                points.Add([Parse(parts[1]), Parse(parts[2]), Parse(parts[3])]);
            }
            else if (parts.Length >= 4 && parts[0] == "f")
            {
                // Only the vertex index before the first slash is kept. Positive indices are
                // 1-based, and negative ones count back from the vertices read so far: with 5
                // vertices, 3 becomes 2 and -1 becomes 4.
                var face = parts.Skip(1).Select(part => int.Parse(part.Split('/')[0], CultureInfo.InvariantCulture)).Select(index => index < 0 ? points.Count + index : index - 1).ToArray();
                // An index of 0 maps to -1 and is rejected here, as is any index beyond the
                // vertices read so far.
                if (face.Any(index => index < 0 || index >= points.Count))
                {
                    throw new InvalidDataException($"{path}: a face names a vertex that is not there.");
                }
                // Faces are split as a fan from their first vertex: the quad 0,1,2,3 gives
                // triangles 0,1,2 and 0,2,3. Faces with fewer than three vertices never reach
                // here, because of the Length check above.
                for (var i = 1; i < face.Length - 1; i++)
                {
                    triangles.AddRange([face[0], face[i], face[i + 1]]);
                }
            }
        }
        return (points.ToArray(), triangles.ToArray());
    }

    /// <summary>
    /// Invariant culture keeps a decimal point such as "1.5" readable whatever the machine's
    /// locale.
    /// </summary>
    private static float Parse(string value) => float.Parse(value, CultureInfo.InvariantCulture);
}
