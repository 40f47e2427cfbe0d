namespace Eltador.Threading;

/// <summary>
/// Delivers events to their handlers: at once, or, while a dispatched call holds the queue, in
/// order after that call.
/// </summary>
public interface ISynchronizedEventQueue
{
    void Invoke<T>(EventHandler<T>? handler, object sender, T args);

    /// <summary>Holds the events until the returned object is disposed, then delivers them.</summary>
    IDisposable Hold();
}
