/*
 * Stand-in for the custom asset editor, the program the views launch as
 * ApplicationDirectories.CustomAssetEditorLauncherExe (CustomAssetEditor beside the program):
 *   -Language NAME [-CreateNew | -Asset ID | -BatchImport]
 * works on the user's custom-asset folder, OutputDirectory of CustomAssetEditorSettings.json:
 * -CreateNew writes a new asset (a one-metre box), -Asset ID opens that asset and saves it again,
 * -BatchImport imports the .obj models lying in that folder through the editor's batch import, and
 * no action lists the folder's assets. It prints what it did and exits 0, or prints why not and
 * exits -1. There is no window.
 */
using System.Text.Json;
using Eltador.Core;
using Eltador.FileSystem;
using Eltador.ViewModels.Assets.Cosmos;
using Eltador.Views.CustomAssetEditor.Settings;

var folder = new CustomAssetSettingsManager(new NativeFileSystemProvider(new EmptyLogger()), new ApplicationDirectories()).Load().OutputDirectory;
if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
{
    Console.Error.WriteLine("The custom asset editor has no custom-asset folder set.");
    return -1;
}

var action = Array.FindIndex(args, a => a is "-CreateNew" or "-Asset" or "-BatchImport");
switch (action < 0 ? null : args[action])
{
    case "-CreateNew":
        var record = new CustomAssetRecord
        {
            Id = Guid.NewGuid(),
            Name = "New asset",
            Created = DateTimeOffset.UtcNow,
            Points = [[0, 0, 0], [1, 0, 0], [1, 0, 1], [0, 0, 1], [0, 1, 0], [1, 1, 0], [1, 1, 1], [0, 1, 1]],
            Triangles = [0, 1, 2, 0, 2, 3, 4, 6, 5, 4, 7, 6, 0, 4, 5, 0, 5, 1, 1, 5, 6, 1, 6, 2, 2, 6, 7, 2, 7, 3, 3, 7, 4, 3, 4, 0],
        };
        Console.WriteLine($"Created {record.Name} ({record.Id}) in {CustomAssetFolder.WriteAsset(folder, record, null)}");
        return 0;
    case "-Asset":
        var id = action + 1 < args.Length && Guid.TryParse(args[action + 1], out var parsed) ? parsed : Guid.Empty;
        var file = Path.Combine(folder, id.ToString("N"), CustomAssetFolder.AssetFileName);
        if (!File.Exists(file))
        {
            Console.Error.WriteLine($"No custom asset {id} in {folder}.");
            return -1;
        }
        var asset = JsonSerializer.Deserialize<CustomAssetRecord>(File.ReadAllText(file))!;
        CustomAssetFolder.WriteAsset(folder, asset, null);
        Console.WriteLine($"Saved {asset.Name} ({asset.Id})");
        return 0;
    case "-BatchImport":
        return Eltador.CustomAssetEditor.App.RunCommandLineBatchImport(folder);
    default:
        foreach (var listed in new CustomAssetFolder(folder).ReadAssets())
        {
            Console.WriteLine($"{listed.Name} ({listed.AssetId})");
        }
        return 0;
}
