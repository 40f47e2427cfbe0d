/*
 * Base of the classes that release something on Dispose: Dispose() calls Dispose(true) once and
 * suppresses finalisation.
 */
namespace Eltador;

public abstract class Disposable : IDisposable
{
    private bool _disposed;

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }
        _disposed = true;
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected abstract void Dispose(bool disposing);
}
