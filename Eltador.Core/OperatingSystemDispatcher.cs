namespace Eltador.Threading;

/// <summary>
/// The thread that created it, with the synchronisation context it had (the host's event loop):
/// work posted from another thread goes through that context.
/// </summary>
public class OperatingSystemDispatcher : IOperatingSystemDispatcher
{
    private readonly Thread _thread = Thread.CurrentThread;
    private readonly SynchronizationContext? _context = SynchronizationContext.Current;

    public bool CheckAccess() => Thread.CurrentThread == _thread;

    public void Post(Action action)
    {
        if (_context == null)
        {
            throw new InvalidOperationException($"The thread {_thread.Name} has no event loop to post to");
        }
        _context.Post(_ => action(), null);
    }
}
