/*
 * Declares the file and folder operations that code calls through this interface instead of
 * System.IO. Only Create has a default body, over File.Create; every other member needs an
 * implementation.
 */
namespace Eltador.FileSystem;

public partial interface IFileSystemProvider
{
    bool Exists(string path);

    string ReadAllText(string path);

    byte[] ReadAllBytes(string path);

    void WriteAllBytes(string path, byte[] content);

    Stream OpenRead(string path);

    void CreateDirectory(string path);

    /// <summary>Creates (or overwrites) the file and opens it for writing.</summary>
    Stream Create(string path) => File.Create(path);

    void Delete(string path);

    IFileSystemWatcher CreateFileSystemWatcher(string directory, string filter, WatcherSpecs specs = WatcherSpecs.None);
}
