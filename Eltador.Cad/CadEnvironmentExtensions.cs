using System.Runtime.InteropServices;

namespace Eltador.Cad;

public static class CadEnvironmentExtensions
{
    /// <summary>
    /// Lets the given process bring its windows to the foreground (Windows): the plug-in runs in the
    /// CAD host's process, which holds the foreground right.
    /// </summary>
    public static Task AllowSetForegroundWindowAsync(this ICadEnvironment cadEnvironment, int processId)
    {
        if (OperatingSystem.IsWindows())
        {
            AllowSetForegroundWindow(processId);
        }
        return Task.CompletedTask;
    }

    [DllImport("user32.dll")]
    private static extern bool AllowSetForegroundWindow(int processId);
}
