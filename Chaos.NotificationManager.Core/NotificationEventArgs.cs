/*
 * Carries the one notification an event is about, such as a finished snooze.
 */
namespace Chaos.NotificationManager;

public class NotificationEventArgs(Notification notification) : EventArgs
{
    public Notification Notification { get; } = notification;
}
