/*
 * An event handler that returns a task; InvokeAsync runs the handlers one after another.
 */
namespace Chaos.Extensions;

public delegate Task AsyncEventHandler<in TEventArgs>(object? sender, TEventArgs args, CancellationToken cancellationToken);

public static class AsyncEventHandlerExtensions
{
    public static async Task InvokeAsync<TEventArgs>(this AsyncEventHandler<TEventArgs> handler, object? sender, TEventArgs args, CancellationToken cancellationToken = default)
    {
        foreach (var single in handler.GetInvocationList().Cast<AsyncEventHandler<TEventArgs>>())
            await single(sender, args, cancellationToken).ConfigureAwait(false);
    }
}
