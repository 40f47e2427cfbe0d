using System.Reflection;

namespace Eltador.RendererApi;

public static partial class EltadorInstanceExtensions
{
    /// <summary>Calls the handler on each start while the owner lives; the owner is held weakly.</summary>
    public static void AddStartedWeakEventHandler(this IEltadorInstance instance, EventHandler handler, object owner)
    {
        EventHandler? weak = null;
        weak = Weak(handler, owner, () => instance.Started -= weak);
        instance.Started += weak;
    }

    /// <summary>Calls the handler on each stop while the owner lives; the owner is held weakly.</summary>
    public static void AddStoppedWeakEventHandler(this IEltadorInstance instance, EventHandler handler, object owner)
    {
        EventHandler? weak = null;
        weak = Weak(handler, owner, () => instance.Stopped -= weak);
        instance.Stopped += weak;
    }

    private static EventHandler Weak(EventHandler handler, object owner, Action unsubscribe)
    {
        var ownerReference = new WeakReference(owner);
        // A handler on the owner itself must not keep it alive; any other handler is held as given.
        var target = ReferenceEquals(handler.Target, owner) ? null : handler.Target;
        var method = handler.Method;
        return (sender, e) =>
        {
            var liveOwner = ownerReference.Target;
            if (liveOwner is null)
            {
                unsubscribe();
                return;
            }
            try
            {
                method.Invoke(target ?? liveOwner, [sender, e]);
            }
            catch (TargetInvocationException ex) when (ex.InnerException is not null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(ex.InnerException);
            }
        };
    }
}
