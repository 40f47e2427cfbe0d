using System.ComponentModel;
using System.Reflection;

namespace Eltador;

public static partial class PropertyChangedWeakEventManager
{
    /// <summary>
    /// The handler is called while <paramref name="owner"/> lives; a handler on the owner itself
    /// holds it weakly, and the subscription ends at the first change after the owner is collected.
    /// </summary>
    public static void AddHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler,
        object owner, params string[] propertyNames)
    {
        var ownerReference = new WeakReference(owner);
        var target = ReferenceEquals(handler.Target, owner) ? null : handler.Target;
        var method = handler.Method;
        PropertyChangedEventHandler? filtered = null;
        filtered = Filter((sender, e) =>
        {
            if (ownerReference.Target is not { } liveOwner)
            {
                source.PropertyChanged -= filtered;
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
        }, propertyNames);
        source.PropertyChanged += filtered;
    }
}
