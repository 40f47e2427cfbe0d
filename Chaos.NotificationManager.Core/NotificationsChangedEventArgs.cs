/*
 * Carries a notification list; Save passes every notification, newest first.
 */
namespace Chaos.NotificationManager;

public class NotificationsChangedEventArgs(IReadOnlyCollection<Notification> notifications) : EventArgs
{
    public IReadOnlyCollection<Notification> Notifications { get; } = notifications;
}
