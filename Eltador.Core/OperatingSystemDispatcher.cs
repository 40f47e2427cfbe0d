namespace Eltador.Threading;

/// <summary>
/// The thread that created it, with the synchronisation context it had. Work posted from another
/// thread goes through that context, or, without one, waits until the thread calls RunPending.
/// </summary>
public class OperatingSystemDispatcher : IOperatingSystemDispatcher
{
    private readonly Thread _thread = Thread.CurrentThread;
    private readonly SynchronizationContext? _context = SynchronizationContext.Current;
    private readonly Queue<Action> _pending = new();

    public bool CheckAccess() => Thread.CurrentThread == _thread;

    public void Post(Action action)
    {
        if (_context != null)
        {
            _context.Post(_ => action(), null);
            return;
        }
        lock (_pending)
        {
            _pending.Enqueue(action);
        }
    }

    /// <summary>Runs the work posted so far; call it on the dispatcher's thread.</summary>
    public void RunPending()
    {
        while (true)
        {
            Action action;
            lock (_pending)
            {
                if (!_pending.TryDequeue(out action!))
                {
                    return;
                }
            }
            action();
        }
    }
}
