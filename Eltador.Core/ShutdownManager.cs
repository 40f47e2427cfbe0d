namespace Eltador;

/// <summary>Counts the open keep-alive scopes, which hold the application's shutdown until they are disposed.</summary>
public class ShutdownManager : IShutdownManager
{
    private int _keepAliveCount;

    public event EventHandler<EventArgs>? ShutdownRequested;

    public bool IsShutdownRequested { get; private set; }

    public bool IsKeptAlive => Volatile.Read(ref _keepAliveCount) > 0;

    public IDisposable BeginKeepAliveScope(string name)
    {
        Interlocked.Increment(ref _keepAliveCount);
        return new KeepAliveScope(this);
    }

    /// <summary>Asks every window to close (the host is ending).</summary>
    public void RequestShutdown()
    {
        IsShutdownRequested = true;
        ShutdownRequested?.Invoke(this, EventArgs.Empty);
    }

    private sealed class KeepAliveScope(ShutdownManager owner) : Disposable
    {
        protected override void Dispose(bool disposing) => Interlocked.Decrement(ref owner._keepAliveCount);
    }
}
