/*
 * Adds a folder check and a text write that first creates any missing parent folders of the target
 * file.
 */
namespace Eltador.FileSystem;

public partial class NativeFileSystemProvider
{
    public bool DirectoryExists(string? path) => !string.IsNullOrEmpty(path) && Directory.Exists(path);

    public void WriteAllText(string path, string content)
    {
        if (Path.GetDirectoryName(Path.GetFullPath(path)) is { } directory)
        {
            Directory.CreateDirectory(directory);
        }
        File.WriteAllText(path, content);
    }
}
