/*
 * Ties a window's lifetime to a notification, closing the window when the notification is removed
 * or its LocalState becomes Succeeded or Cancelled. Register wires both through local functions
 * that capture the window and the notification. The window's Closed handler unhooks Removed and
 * keeps the weak subscriber reachable until that point.
 */
namespace Chaos.NotificationManager;

using System;
using Avalonia.Controls;
using Avalonia.Logging;
using Avalonia.Threading;
using Avalonia.Utilities;

public static class NotificationWindowCloseBehaviour
{
    public static void Register(Window window, Notification notification)
    {
        // Throws before any handler is attached when expiry is under a minute away or already
        // past; e.g. ExpiresAt 30 seconds from now gives 00:00:30, which is less than 00:01:00.
        if (notification.ExpiresAt - DateTimeOffset.Now < TimeSpan.FromMinutes(1))
            throw new NotificationExpiryImminentException();
        
        var propertyChangedSubscriber = new WeakEventSubscriber<System.ComponentModel.PropertyChangedEventArgs>();
        propertyChangedSubscriber.Event += OnNotificationPropertyChanged;
        WeakEvents.ThreadSafePropertyChanged.Subscribe(notification, propertyChangedSubscriber);
        notification.Removed += OnNotificationRemoved;
        window.Closed += OnWindowClosed;

        void OnWindowClosed(object? sender, EventArgs args)
        {
            notification.Removed -= OnNotificationRemoved;
            // Referencing the subscriber here keeps it alive while the window is open, because the
            // weak subscription alone does not hold it.
            GC.KeepAlive(propertyChangedSubscriber);
        }

        void OnNotificationRemoved(object? sender, EventArgs args)
        {
            Logger.TryGet(LogEventLevel.Information, nameof(NotificationWindowCloseBehaviour))?.Log(window, "Closing early due to notification expiry.");
            // Posting queues the close on the UI thread, whichever thread raised Removed.
            Dispatcher.UIThread.Post(window.Close);
        }

        void OnNotificationPropertyChanged(object? sender, WeakEvent @event, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(notification.LocalState)
                && notification.LocalState is LocalState.Succeeded or LocalState.Cancelled)
            {
                Logger.TryGet(LogEventLevel.Information, nameof(NotificationWindowCloseBehaviour))?.Log(window, "Closing early due to notification state changing to {state}.", notification.LocalState);
                // Only a LocalState change to one of these two states closes the window; changes
                // to other properties are ignored.
                window.Close();
            }
        }
    }
}

public class NotificationExpiryImminentException : ApplicationException
{
    public NotificationExpiryImminentException()
        : base("Notification is less than one minute away from expiry, or has already expired.")
    { }
}
