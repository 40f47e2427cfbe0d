namespace Eltador.FileSystem;

public partial interface IFileSystemProvider
{
    /// <summary>The file's size and times.</summary>
    FileInfo GetFileInfo(string path) => new(path);
}
