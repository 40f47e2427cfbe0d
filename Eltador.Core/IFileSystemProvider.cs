namespace Eltador.FileSystem;

/// <summary>
/// Access to files, so that components can be given another file system.
/// </summary>
public interface IFileSystemProvider
{
}
