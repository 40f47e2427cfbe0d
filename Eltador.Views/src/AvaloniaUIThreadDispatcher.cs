/*
 * Implements the application's IDispatcher on Avalonia's UI thread dispatcher, running work at
 * Normal priority either synchronously or as awaitable tasks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using IDispatcher = Eltador.Common.Dispatching.IDispatcher;

namespace Eltador.Views;

public class AvaloniaUIThreadDispatcher : IDispatcher
{
    public void Invoke(Action action, CancellationToken cancellationToken = default) =>
        Dispatcher.UIThread.Invoke(action, DispatcherPriority.Normal, cancellationToken);

    /// <summary>
    /// Blocks until the returned task finishes; the wait ignores the token, so cancellation only
    /// affects getting the function dispatched.
    /// </summary>
    public void Invoke(Func<Task> function, CancellationToken cancellationToken = default) =>
        Dispatcher.UIThread.Invoke<Task>(function, DispatcherPriority.Normal, cancellationToken).Wait(CancellationToken.None);

    public T Invoke<T>(Func<T> func, CancellationToken cancellationToken = default) =>
        Dispatcher.UIThread.Invoke(func, DispatcherPriority.Normal, cancellationToken);

    public Task InvokeAsync(Action action, CancellationToken cancellationToken = default) =>
        Dispatcher.UIThread.InvokeAsync(action, DispatcherPriority.Normal, cancellationToken).GetTask();

    /// <summary>
    /// Unwrap makes the returned task complete when the async function's own task finishes, not
    /// when it is started.
    /// </summary>
    public Task InvokeAsync(Func<Task> function, CancellationToken cancellationToken = default) =>
        Dispatcher.UIThread.InvokeAsync<Task>(function, DispatcherPriority.Normal, cancellationToken).GetTask().Unwrap();

    /// <summary>
    /// Uses the dispatcher's default priority rather than Normal.
    /// </summary>
    public void Post(Action action) => Dispatcher.UIThread.Post(action);

    public bool CheckAccess() => Dispatcher.UIThread.CheckAccess();
}
