/*
 * Flags that choose how a file-system watch reaches into subfolders.
 */
namespace Eltador.FileSystem;

[Flags]
public enum WatcherSpecs
{
    None = 0,
    IncludeSubdirectories = 1,
}
