namespace Chaos.NotificationManager.Adapter.Dto;

public enum NotificationActionKind
{
	Button,
	Link
}
