/*
 * Wraps the started process in a ProcessHandle, or returns null when Process.Start returns none.
 */
using System.Diagnostics;

namespace Eltador.Execution;

public partial class ProcessProvider
{
    public IProcessHandle? Start(ProcessStartInfo startInfo) =>
        Process.Start(startInfo) is { } process ? new ProcessHandle(process) : null;
}
