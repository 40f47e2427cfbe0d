/*
 * Defers event invocations while any Hold scope is open, and replays them in order when the last
 * scope is disposed.
 */
namespace Eltador.Threading;

public class SynchronizedEventQueue : ISynchronizedEventQueue
{
    private readonly List<Action> _held = [];
    private int _holdCount;

    public void Invoke<T>(EventHandler<T>? handler, object sender, T args)
    {
        lock (_held)
        {
            // Queued events capture sender and args now; when nothing is held, the handler runs
            // outside the lock.
            if (_holdCount > 0)
            {
                _held.Add(() => handler?.Invoke(sender, args));
                return;
            }
        }
        handler?.Invoke(sender, args);
    }

    public IDisposable Hold()
    {
        lock (_held)
        {
            _holdCount++;
        }
        return new Release(this);
    }

    private void Flush()
    {
        Action[] events;
        lock (_held)
        {
            // With nested holds only the outermost release flushes; held events run outside the
            // lock, so a handler may Hold or Invoke again.
            if (--_holdCount > 0)
            {
                return;
            }
            events = [.. _held];
            _held.Clear();
        }
        foreach (var e in events)
        {
            e();
        }
    }

    private sealed class Release(SynchronizedEventQueue queue) : IDisposable
    {
        private int _released;

        public void Dispose()
        {
            // A second Dispose of the same scope does not decrement the hold count again.
            if (Interlocked.Exchange(ref _released, 1) == 0)
            {
                queue.Flush();
            }
        }
    }
}
