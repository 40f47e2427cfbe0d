namespace Eltador.Async;

public static class AsyncEventHandlerExtensions
{
    /// <summary>
    /// Raises the event: each handler runs in subscription order; the returned task completes
    /// after the last one and fails with the first handler's exception.
    /// </summary>
    public static Task InvokeAsync<T>(this EventHandler<T>? handler, object sender, T args)
    {
        try
        {
            handler?.Invoke(sender, args);
            return Task.CompletedTask;
        }
        catch (Exception ex)
        {
            return Task.FromException(ex);
        }
    }
}
