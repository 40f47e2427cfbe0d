/*
 * Overloads that tie a weak handler to an owner object instead of a lifetime; detaching happens
 * only on the first raise after the owner is collected.
 */
namespace Eltador;

public static partial class WeakEventHandler
{
    /// <summary>Detaches once the owner (for example the control that subscribes) is collected.</summary>
    public static EventHandler<TArgs> Build<TArgs>(EventHandler<TArgs> handler, object owner, Action<EventHandler<TArgs>> onDetach) =>
        Build(handler, new WeakReference(owner), onDetach, _ => { });

    public static EventHandler Build(EventHandler handler, object owner, Action<EventHandler> unsubscribe)
    {
        EventHandler? plain = null;
        // The plain delegate is assigned after this closure is made; the closure reads it only
        // when it runs, so unsubscribe gets the delegate the caller actually subscribed.
        var weak = Build<EventArgs>((s, e) => handler(s, e), owner, _ => unsubscribe(plain!));
        plain = (s, e) => weak(s, e);
        return plain;
    }
}
