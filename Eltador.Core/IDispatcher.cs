/*
 * Declares the calls that run work on one dispatcher thread: blocking, awaited or posted without
 * waiting. It also declares CheckAccess, which tells whether the caller is already on that thread.
 */
namespace Eltador.Common.Dispatching;

/// <summary>Runs work on one thread (the UI thread of the views).</summary>
public interface IDispatcher
{
    void Invoke(Action action, CancellationToken cancellationToken = default);
    void Invoke(Func<Task> function, CancellationToken cancellationToken = default);
    T Invoke<T>(Func<T> func, CancellationToken cancellationToken = default);
    Task InvokeAsync(Action action, CancellationToken cancellationToken = default);
    Task InvokeAsync(Func<Task> function, CancellationToken cancellationToken = default);
    void Post(Action action);
    bool CheckAccess();
}
