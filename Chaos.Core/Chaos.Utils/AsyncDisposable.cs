/*
 * Base for asynchronously disposable classes: DisposeAsync runs DisposeAsync(true) once.
 */
namespace Chaos.Utils;

public abstract class AsyncDisposable : IAsyncDisposable
{
    private int _disposed;

    public async ValueTask DisposeAsync()
    {
        if (Interlocked.Exchange(ref _disposed, 1) != 0)
            return;

        await DisposeAsync(true).ConfigureAwait(false);
        GC.SuppressFinalize(this);
    }

    protected abstract ValueTask DisposeAsync(bool disposing);
}
