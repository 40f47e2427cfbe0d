/*
 * Each read of IsMacOs asks the runtime whether the process runs on macOS.
 */
namespace Eltador.FileSystem;

public static class EnvironmentSettings
{
    public static bool IsMacOs => OperatingSystem.IsMacOS();
}
