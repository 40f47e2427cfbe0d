/*
 * The unread count and the highest severity among unread notifications, null when none is unread.
 */
using Chaos.NotificationManager.Adapter.Dto;

namespace Chaos.NotificationManager;

public class NotificationsChangedEventArgs : EventArgs
{
	public required int UnreadCount { get; init; }
	public NotificationSeverity? MaxSeverity { get; init; }
}
