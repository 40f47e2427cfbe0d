/*
 * Implements the file-system interface directly over System.IO's File and Directory calls.
 * Watchers it creates are NativeFileSystemWatcher instances, and Create comes from the interface's
 * default over File.Create.
 */
using Eltador.Core.Logging;

namespace Eltador.FileSystem;

/// <summary>The machine's own file system.</summary>
public partial class NativeFileSystemProvider(ILogger logger) : IFileSystemProvider
{
    protected ILogger Logger { get; } = logger;

    /// <summary>
    /// Returns true for a file or a folder, so callers need not know which kind the path names.
    /// </summary>
    public bool Exists(string path) => File.Exists(path) || Directory.Exists(path);

    public string ReadAllText(string path) => File.ReadAllText(path);

    public byte[] ReadAllBytes(string path) => File.ReadAllBytes(path);

    public void WriteAllBytes(string path, byte[] content) => File.WriteAllBytes(path, content);

    public Stream OpenRead(string path) => File.OpenRead(path);

    public void CreateDirectory(string path) => Directory.CreateDirectory(path);

    /// <summary>
    /// A folder is deleted recursively, with everything in it; any other path is passed to
    /// File.Delete as a file.
    /// </summary>
    public void Delete(string path)
    {
        if (Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }
        else
        {
            File.Delete(path);
        }
    }

    public IFileSystemWatcher CreateFileSystemWatcher(string directory, string filter, WatcherSpecs specs = WatcherSpecs.None) =>
        new NativeFileSystemWatcher(directory, filter, specs);
}
