namespace Eltador.Threading;

/// <summary>The operating system's main (UI) thread of the process, on which the host runs.</summary>
public interface IOperatingSystemDispatcher
{
    bool CheckAccess();

    void Post(Action action);
}
