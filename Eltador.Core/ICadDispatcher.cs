namespace Eltador.Threading;

/// <summary>
/// Runs calls on the CAD host's thread. The AndFlush forms hold the events the call puts into the
/// queue and deliver them after the call has returned.
/// </summary>
public interface ICadDispatcher
{
    Task InvokeAsync(Action action, DispatchSource source = DispatchSource.Api);

    Task<T> InvokeAsync<T>(Func<T> func, DispatchSource source = DispatchSource.Api);

    Task InvokeAndFlushAsync(ISynchronizedEventQueue eventQueue, Action action, DispatchSource source = DispatchSource.Api);

    Task<T> InvokeAndFlushAsync<T>(ISynchronizedEventQueue eventQueue, Func<T> func, DispatchSource source = DispatchSource.Api);
}
