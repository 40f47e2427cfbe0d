namespace Eltador.FileSystem;

/// <summary>
/// The machine's own file system.
/// </summary>
public class NativeFileSystemProvider : IFileSystemProvider
{
}
