namespace Eltador.FileSystem;

public partial interface IFileSystemProvider
{
    /// <summary>Whether the folder exists; false for a null or empty path.</summary>
    bool DirectoryExists(string? path);

    void WriteAllText(string path, string content);

    /// <summary>Creates (or empties) the file and opens it for writing.</summary>
    Stream OpenWrite(string path) => File.Create(path);

    /// <summary>The file's size and times.</summary>
    FileInfo GetFileInfo(string path) => new(path);
}
