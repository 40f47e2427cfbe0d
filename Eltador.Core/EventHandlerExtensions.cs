using Eltador.Core.Logging;

namespace Eltador.Async;

public static class EventHandlerExtensions
{
    /// <summary>Calls each handler; an exception of one is logged and the next still runs.</summary>
    public static void InvokeAndCatch<T>(EventHandler<T>? handler, object sender, T args, ILogger logger)
    {
        if (handler is null)
        {
            return;
        }
        foreach (var single in handler.GetInvocationList().Cast<EventHandler<T>>())
        {
            try
            {
                single(sender, args);
            }
            catch (Exception ex)
            {
                logger.LogException(ex, "Event handler failed", LogLevel.Error);
            }
        }
    }
}
