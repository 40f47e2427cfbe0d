namespace Eltador.FileSystem;

public partial interface IFileSystemProvider
{
    /// <summary>Creates (or empties) the file and opens it for writing.</summary>
    Stream OpenWrite(string path) => File.Create(path);
}
