using System.ComponentModel;
using Autofac;

namespace Eltador;

/// <summary>
/// Weak PropertyChanged subscriptions to some property names (all when none is given): the handler's
/// target is held weakly, and the lifetime detaches it.
/// </summary>
public static partial class PropertyChangedWeakEventManager
{
    public static void AddHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler,
        IWeakSubscriptionLifetime lifetime, params string[] propertyNames)
    {
        PropertyChangedEventHandler? filtered = null;
        var weakHandler = WeakEventHandler.Build(handler, lifetime, _ => source.PropertyChanged -= filtered);
        filtered = Filter(weakHandler, propertyNames);
        source.PropertyChanged += filtered;
    }

    public static void AddHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler,
        ILifetimeScope lifetime, params string[] propertyNames)
    {
        PropertyChangedEventHandler? filtered = null;
        var weakHandler = WeakEventHandler.Build(handler, lifetime, _ => source.PropertyChanged -= filtered);
        filtered = Filter(weakHandler, propertyNames);
        source.PropertyChanged += filtered;
    }

    private static PropertyChangedEventHandler Filter(EventHandler<PropertyChangedEventArgs> handler, string[] propertyNames) =>
        (sender, e) =>
        {
            if (propertyNames.Length == 0 || string.IsNullOrEmpty(e.PropertyName) || propertyNames.Contains(e.PropertyName))
            {
                handler(sender, e);
            }
        };
}
