namespace Eltador.FileSystem;

/// <summary>Watches one directory for changes of the files that match a filter, once activated.</summary>
public interface IFileSystemWatcher : IDisposable
{
    string Path { get; }
    string Filter { get; }
    NotifyFilters NotifyFilter { get; set; }

    event FileSystemEventHandler? Changed;
    event FileSystemEventHandler? Created;
    event FileSystemEventHandler? Deleted;
    event ErrorEventHandler? Error;

    void Activate();

    void Deactivate();
}
