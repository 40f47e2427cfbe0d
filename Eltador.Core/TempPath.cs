/*
 * Returns the system temporary folder through Path.GetTempPath.
 */
namespace Eltador.FileSystem;

public static class TempPath
{
    public static string GetTempPath() => Path.GetTempPath();
}
