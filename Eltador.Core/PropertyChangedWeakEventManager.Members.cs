using System.ComponentModel;

namespace Eltador;

public static partial class PropertyChangedWeakEventManager
{
    /// <summary>Detaches once the owner (for example the control that subscribes) is collected.</summary>
    public static void AddHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler,
        object optionalState, params string[] propertyNames) =>
        Subscribe(source, propertyNames, unsubscribe => WeakEventHandler.Build(handler, optionalState, unsubscribe));
}
