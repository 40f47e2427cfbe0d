namespace Chaos.NotificationManager.Adapter.Dto;

public enum NotificationEventKind
{
	Notification,
	Tombstone,
	CursorChanged
}
