/*
 * Queued notice of the unread count and highest severity, null when none was sent.
 */
namespace Chaos.NotificationManager.Adapter.Dto;

internal class NotificationsChangedEvent : IEvent
{
    public required int UnreadCount { get; init; }
    public NotificationSeverity? MaxSeverity { get; init; }
}
