/*
 * One event of the backend's notification stream.
 */
namespace Chaos.NotificationManager.Adapter.Dto;

public interface INotificationEvent
{
	NotificationEventKind Kind { get; }
}
