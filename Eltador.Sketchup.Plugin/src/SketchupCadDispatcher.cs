/*
 * Runs calls on the host's thread (the thread of the operating-system dispatcher, on which the
 * host's Ruby runs): at once when already on it, else posted to it. The AndFlush forms hold the
 * events the call queues and deliver them when it returns.
 */
namespace Eltador.Sketchup.Plugin;

public class SketchupCadDispatcher(IOperatingSystemDispatcher operatingSystemDispatcher, ILogger logger) : ICadDispatcher
{
    public Task InvokeAsync(Action action, DispatchSource source = DispatchSource.Api) =>
        InvokeAsync(() => { action(); return true; }, source);

    public Task<T> InvokeAsync<T>(Func<T> func, DispatchSource source = DispatchSource.Api)
    {
        if (operatingSystemDispatcher.CheckAccess())
        {
            return Run(func);
        }
        var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        operatingSystemDispatcher.Post(() =>
        {
            try
            {
                completion.SetResult(func());
            }
            catch (Exception ex)
            {
                logger.LogDebug($"Call from {source} failed: {ex.Message}");
                completion.SetException(ex);
            }
        });
        return completion.Task;
    }

    public Task InvokeAndFlushAsync(ISynchronizedEventQueue eventQueue, Action action, DispatchSource source = DispatchSource.Api) =>
        InvokeAndFlushAsync(eventQueue, () => { action(); return true; }, source);

    public Task<T> InvokeAndFlushAsync<T>(ISynchronizedEventQueue eventQueue, Func<T> func, DispatchSource source = DispatchSource.Api) =>
        InvokeAsync(() =>
        {
            using (eventQueue.Hold())
            {
                return func();
            }
        }, source);

    private static Task<T> Run<T>(Func<T> func)
    {
        try
        {
            return Task.FromResult(func());
        }
        catch (Exception ex)
        {
            return Task.FromException<T>(ex);
        }
    }
}
