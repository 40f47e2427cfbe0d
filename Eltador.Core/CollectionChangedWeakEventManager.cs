/*
 * Subscribes handlers to CollectionChanged through WeakEventHandler.Build. Either an
 * IWeakSubscriptionLifetime or an Autofac ILifetimeScope decides when the subscription ends. Each
 * overload wraps the built handler in a forwarding delegate and subscribes that delegate. The
 * detach callback handed to Build removes the same delegate from the source.
 */
using System.Collections.Specialized;
using Autofac;

namespace Eltador;

/// <summary>Weak CollectionChanged subscriptions: the handler's target is held weakly, and the lifetime detaches it.</summary>
public static partial class CollectionChangedWeakEventManager
{
    public static void AddHandler(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> handler,
        IWeakSubscriptionLifetime lifetime)
    {
        // The delegate is declared before the detach lambda that captures it, so that lambda sees
        // the value assigned two lines later, which is assigned before it is subscribed.
        NotifyCollectionChangedEventHandler? forward = null;
        var weakHandler = WeakEventHandler.Build(handler, lifetime, _ => source.CollectionChanged -= forward);
        forward = (sender, e) => weakHandler(sender, e);
        source.CollectionChanged += forward;
    }

    public static void AddHandler(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> handler,
        ILifetimeScope lifetime)
    {
        NotifyCollectionChangedEventHandler? forward = null;
        var weakHandler = WeakEventHandler.Build(handler, lifetime, _ => source.CollectionChanged -= forward);
        forward = (sender, e) => weakHandler(sender, e);
        source.CollectionChanged += forward;
    }
}
