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
        IWeakSubscriptionLifetime lifetime, params string[] propertyNames) =>
        Subscribe(source, propertyNames, unsubscribe => WeakEventHandler.Build(handler, lifetime, unsubscribe));

    public static void AddHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler,
        ILifetimeScope lifetime, params string[] propertyNames) =>
        Subscribe(source, propertyNames, unsubscribe => WeakEventHandler.Build(handler, lifetime, unsubscribe));

    /// <summary>Subscribes the weak handler that <paramref name="buildWeak"/> makes, filtered to the names; its unsubscribe detaches it.</summary>
    private static void Subscribe(INotifyPropertyChanged source, string[] propertyNames,
        Func<Action<EventHandler<PropertyChangedEventArgs>>, EventHandler<PropertyChangedEventArgs>> buildWeak)
    {
        PropertyChangedEventHandler? filtered = null;
        filtered = Filter(buildWeak(_ => source.PropertyChanged -= filtered), propertyNames);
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
