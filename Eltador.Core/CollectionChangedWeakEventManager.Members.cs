using System.Collections.Specialized;

namespace Eltador;

public static partial class CollectionChangedWeakEventManager
{
    /// <summary>Detaches once the owner (for example the control that subscribes) is collected.</summary>
    public static void AddHandler(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> handler, object owner)
    {
        NotifyCollectionChangedEventHandler? forward = null;
        var weakHandler = WeakEventHandler.Build(handler, owner, _ => source.CollectionChanged -= forward);
        forward = (sender, e) => weakHandler(sender, e);
        source.CollectionChanged += forward;
    }
}
