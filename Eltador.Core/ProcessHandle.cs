/*
 * Forwards each member to the wrapped Process. Exited handlers are attached to the process's own
 * event, so their sender is the Process, not this handle. They run only once EnableRaisingEvents
 * is true.
 */
using System.Diagnostics;

namespace Eltador.Execution;

/// <summary>An <see cref="IProcessHandle"/> over a started <see cref="Process"/>.</summary>
public partial class ProcessHandle(Process process) : IProcessHandle
{
    public bool EnableRaisingEvents
    {
        get => process.EnableRaisingEvents;
        set => process.EnableRaisingEvents = value;
    }

    public IntPtr MainWindowHandle => process.MainWindowHandle;

    public event EventHandler? Exited
    {
        add => process.Exited += value;
        remove => process.Exited -= value;
    }

    public void Close() => process.Close();
}
