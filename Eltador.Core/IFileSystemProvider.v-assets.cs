namespace Eltador.FileSystem;

public partial interface IFileSystemProvider
{
    /// <summary>Whether the folder exists; false for a null or empty path.</summary>
    bool DirectoryExists(string? path);

    void WriteAllText(string path, string content);
}
