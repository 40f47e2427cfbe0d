using System.ComponentModel;

namespace Eltador;

/// <summary>Weak PropertyChanged subscriptions to one property name: the handler's target is held weakly.</summary>
public static class PropertyChangedWeakEventManager
{
    public static void AddHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler,
        WeakSubscriptionLifetime lifetime, string propertyName)
    {
        PropertyChangedEventHandler? filtered = null;
        var weakHandler = WeakEventHandler.Build(handler, lifetime, _ => source.PropertyChanged -= filtered);
        filtered = (sender, e) =>
        {
            if (e.PropertyName == propertyName)
            {
                weakHandler(sender, e);
            }
        };
        source.PropertyChanged += filtered;
    }
}
