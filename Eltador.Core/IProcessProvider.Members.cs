using System.Diagnostics;

namespace Eltador.Execution;

public partial interface IProcessProvider
{
    /// <summary>Starts the program; null when no process was started (a document opened in a running one).</summary>
    IProcessHandle? Start(ProcessStartInfo startInfo);
}
