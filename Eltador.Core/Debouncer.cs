/*
 * Each Debounce call starts a delay with its own token source and cancels the previous one, so
 * only the last call's delay runs out and runs the action.
 */
namespace Eltador;

/// <summary>Runs an action once after calls to <see cref="Debounce"/> have stopped for the given delay.</summary>
public sealed partial class Debouncer(Action action, TimeSpan delay) : IDisposable
{
    /// <summary>
    /// The synchronization context current when the debouncer is made; the action is handed to it
    /// through PostOrRun.
    /// </summary>
    private readonly SynchronizationContext? _context = SynchronizationContext.Current;
    private CancellationTokenSource? _pending;

    public void Debounce()
    {
        var pending = new CancellationTokenSource();
        // The atomic swap means each concurrent call cancels exactly the source it replaced.
        Interlocked.Exchange(ref _pending, pending)?.Cancel();
        Task.Delay(delay, pending.Token).ContinueWith(t =>
        {
            // A cancelled delay still runs this continuation, which then returns without running
            // the action.
            if (t.IsCanceled)
            {
                return;
            }
            _context.PostOrRun(action);
        }, TaskScheduler.Default);
    }

    public void Cancel() => Interlocked.Exchange(ref _pending, null)?.Cancel();

    public void Dispose() => Cancel();
}
