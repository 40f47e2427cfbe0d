/*
 * Collects directory paths under a lock, ignoring duplicates, and deletes them all on Dispose.
 * Dispose copies and clears the list under the lock, then deletes outside it, so a second Dispose
 * finds nothing left. Missing directories are skipped. Only IO and access errors are logged; other
 * exceptions propagate.
 */
using Eltador.Core.Logging;

namespace Eltador.FileSystem;

/// <summary>Deletes the queued folders when disposed with the application's container; a folder that cannot be deleted is logged and left.</summary>
public class DeletionQueue(IFileSystemProvider fileSystem, ILogger logger) : IDeletionQueue, IDisposable
{
    private readonly List<string> _directories = [];

    public void AddDirectoryDeletion(string path)
    {
        lock (_directories)
        {
            if (!_directories.Contains(path))
            {
                _directories.Add(path);
            }
        }
    }

    public void Dispose()
    {
        string[] directories;
        lock (_directories)
        {
            // Paths added while the deletion runs stay in the cleared list for a later Dispose.
            directories = _directories.ToArray();
            _directories.Clear();
        }
        foreach (var directory in directories)
        {
            try
            {
                if (fileSystem.DirectoryExists(directory))
                {
                    fileSystem.Delete(directory);
                }
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                logger.LogException(e, $"Could not delete {directory}.");
            }
        }
    }
}
