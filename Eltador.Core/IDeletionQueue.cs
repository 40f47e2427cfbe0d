namespace Eltador.FileSystem;

/// <summary>Files and folders to delete later, when whatever still reads them is done (at the latest when the application ends).</summary>
public interface IDeletionQueue
{
    void AddDirectoryDeletion(string path);
}
