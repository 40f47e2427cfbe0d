namespace Chaos.NotificationManager.Adapter.Dto;

public enum NotificationActionType
{
	OpenUrl
}
