namespace Chaos.FileSystem;

public sealed class NativeFileSystemProvider : IFileSystemProvider
{
    public bool Exists(string path) => File.Exists(path);

    public string ReadAllText(string path) => File.ReadAllText(path);

    public void WriteAllText(string path, string contents)
    {
        if (Path.GetDirectoryName(path) is { Length: > 0 } directory)
            Directory.CreateDirectory(directory);

        File.WriteAllText(path, contents);
    }
}
