/*
 * Builds event handlers that keep their target only through a WeakReference and call its method by
 * reflection, so the subscription alone does not keep the target alive. Each raise first checks
 * the target and, if one is given, a weakly held lifetime; when either has been collected, the
 * handler passes itself to unsubscribe and skips the call. A WeakSubscriptionLifetime instead
 * receives the detach action through Add, and an ILifetimeScope detaches on CurrentScopeEnding.
 * The non-generic EventHandler overloads wrap the generic form and pass their own outer delegate
 * to unsubscribe.
 */
using System.Reflection;
using Autofac;

namespace Eltador;

/// <summary>
/// Event handlers that hold their target weakly: once the target is collected the handler detaches
/// itself; the lifetime detaches it when it ends (disposed, collected, or its scope ends).
/// </summary>
public static partial class WeakEventHandler
{
    public static EventHandler<TArgs> Build<TArgs>(EventHandler<TArgs> handler, IWeakSubscriptionLifetime lifetime,
        Action<EventHandler<TArgs>> unsubscribe)
    {
        // A WeakSubscriptionLifetime is not held weakly: it detaches through Add, which runs the
        // action on Dispose, or at once when it is already disposed.
        if (lifetime is WeakSubscriptionLifetime disposable)
        {
            return Build(handler, null, unsubscribe, disposable.Add);
        }
        // Any other lifetime is only watched weakly, so the handler detaches on the first raise
        // after that lifetime is collected.
        return Build(handler, new WeakReference(lifetime), unsubscribe, _ => { });
    }

    /// <summary>Detaches when the scope ends (for example the lifetime of the current GUI mode).</summary>
    public static EventHandler<TArgs> Build<TArgs>(EventHandler<TArgs> handler, ILifetimeScope lifetime,
        Action<EventHandler<TArgs>> unsubscribe) =>
        Build(handler, null, unsubscribe, detach => lifetime.CurrentScopeEnding += (_, _) => detach());

    public static EventHandler Build(EventHandler handler, ILifetimeScope lifetime, Action<EventHandler> unsubscribe)
    {
        EventHandler? plain = null;
        var weak = Build<EventArgs>((s, e) => handler(s, e), lifetime, _ => unsubscribe(plain!));
        plain = (s, e) => weak(s, e);
        return plain;
    }

    public static EventHandler Build(EventHandler handler, IWeakSubscriptionLifetime lifetime, Action<EventHandler> unsubscribe)
    {
        EventHandler? plain = null;
        // The plain delegate is assigned after the closure is made and read only when the closure
        // runs, so unsubscribe receives the delegate that was subscribed, not the inner one.
        var weak = Build<EventArgs>((s, e) => handler(s, e), lifetime, _ => unsubscribe(plain!));
        plain = (s, e) => weak(s, e);
        return plain;
    }

    private static EventHandler<TArgs> Build<TArgs>(EventHandler<TArgs> handler, WeakReference? lifetime,
        Action<EventHandler<TArgs>> unsubscribe, Action<Action> registerDetach)
    {
        // A static method has a null Target, so target stays null and only the lifetime can cause
        // a detach.
        var target = handler.Target is null ? null : new WeakReference(handler.Target);
        var method = handler.Method;
        EventHandler<TArgs>? weakHandler = null;
        weakHandler = (sender, args) =>
        {
            var instance = target?.Target;
            if ((target is not null && instance is null) || (lifetime is not null && !lifetime.IsAlive))
            {
                unsubscribe(weakHandler!);
                return;
            }
            try
            {
                // For a static method the instance is null, which MethodInfo.Invoke expects.
                method.Invoke(instance, [sender, args]);
            }
            catch (TargetInvocationException ex) when (ex.InnerException is not null)
            {
                // The inner exception is rethrown with its own stack trace, so subscribers see the
                // handler's exception and not a TargetInvocationException.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(ex.InnerException);
            }
        };
        registerDetach(() => unsubscribe(weakHandler));
        return weakHandler;
    }
}
