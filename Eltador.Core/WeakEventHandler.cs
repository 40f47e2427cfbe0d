using System.Reflection;

namespace Eltador;

/// <summary>
/// Event handlers that hold their target weakly: once the target is collected the handler detaches
/// itself; the lifetime detaches it when disposed.
/// </summary>
public static class WeakEventHandler
{
    public static EventHandler<TArgs> Build<TArgs>(EventHandler<TArgs> handler, WeakSubscriptionLifetime lifetime,
        Action<EventHandler<TArgs>> unsubscribe)
    {
        var target = handler.Target is null ? null : new WeakReference(handler.Target);
        var method = handler.Method;
        EventHandler<TArgs>? weakHandler = null;
        weakHandler = (sender, args) =>
        {
            var instance = target?.Target;
            if (target is not null && instance is null)
            {
                unsubscribe(weakHandler!);
                return;
            }
            try
            {
                method.Invoke(instance, [sender, args]);
            }
            catch (TargetInvocationException ex) when (ex.InnerException is not null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(ex.InnerException);
            }
        };
        lifetime.Add(() => unsubscribe(weakHandler));
        return weakHandler;
    }
}
