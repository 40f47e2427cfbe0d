using System.Diagnostics;

namespace Eltador.Execution;

public static partial class ProcessProviderExtensions
{
    /// <summary>Starts a process (with UseShellExecute, a document or URI in its registered handler).</summary>
    public static Process? Start(this IProcessProvider processProvider, ProcessStartInfo startInfo) => Process.Start(startInfo);
}
