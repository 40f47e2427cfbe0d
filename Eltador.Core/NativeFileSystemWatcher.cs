/*
 * Wraps a System.IO.FileSystemWatcher and re-raises its events with this wrapper as sender, so
 * subscribers see the interface object. The inner watcher starts with event raising off, so events
 * arrive only after Activate and stop again after Deactivate.
 */
namespace Eltador.FileSystem;

/// <summary>IFileSystemWatcher over System.IO.FileSystemWatcher.</summary>
public sealed class NativeFileSystemWatcher : IFileSystemWatcher
{
    private readonly FileSystemWatcher _watcher;

    public NativeFileSystemWatcher(string directory, string filter, WatcherSpecs specs)
    {
        _watcher = new FileSystemWatcher(directory, filter)
        {
            IncludeSubdirectories = specs.HasFlag(WatcherSpecs.IncludeSubdirectories),
        };
        _watcher.Changed += (sender, args) => Changed?.Invoke(this, args);
        _watcher.Created += (sender, args) => Created?.Invoke(this, args);
        _watcher.Deleted += (sender, args) => Deleted?.Invoke(this, args);
        // Renames are reported as Changed events. The args are RenamedEventArgs, so a handler can
        // cast them to read the old name.
        _watcher.Renamed += (sender, args) => Changed?.Invoke(this, args);
        _watcher.Error += (sender, args) => Error?.Invoke(this, args);
    }

    public string Path => _watcher.Path;
    public string Filter => _watcher.Filter;

    public NotifyFilters NotifyFilter
    {
        get => _watcher.NotifyFilter;
        set => _watcher.NotifyFilter = value;
    }

    public event FileSystemEventHandler? Changed;
    public event FileSystemEventHandler? Created;
    public event FileSystemEventHandler? Deleted;
    public event ErrorEventHandler? Error;

    public void Activate() => _watcher.EnableRaisingEvents = true;

    public void Deactivate() => _watcher.EnableRaisingEvents = false;

    /// <summary>
    /// Releases the inner watcher, which ends any further events.
    /// </summary>
    public void Dispose() => _watcher.Dispose();
}
