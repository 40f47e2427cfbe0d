/*
 * Collects unsubscribe actions under a lock. Dispose marks the object disposed and runs a snapshot
 * of them outside the lock, and Add after disposal runs its action at once.
 */
namespace Eltador;

/// <summary>Holds the unsubscribe actions of weak subscriptions; disposing it detaches them all.</summary>
public sealed class WeakSubscriptionLifetime : IWeakSubscriptionLifetime, IDisposable
{
    private readonly List<Action> _unsubscribes = [];
    private bool _disposed;

    public void Add(Action unsubscribe)
    {
        lock (_unsubscribes)
        {
            if (!_disposed)
            {
                _unsubscribes.Add(unsubscribe);
                return;
            }
        }
        // An action added after disposal runs at once and outside the lock.
        unsubscribe();
    }

    public void Dispose()
    {
        Action[] unsubscribes;
        lock (_unsubscribes)
        {
            _disposed = true;
            // The actions are copied and cleared under the lock and then run without it, so a
            // second Dispose finds nothing left to run.
            unsubscribes = [.. _unsubscribes];
            _unsubscribes.Clear();
        }
        foreach (var unsubscribe in unsubscribes)
        {
            unsubscribe();
        }
    }
}
