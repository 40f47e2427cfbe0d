/*
 * Follows every batch of the backend's stream: the cursor to resume after it.
 */
namespace Chaos.NotificationManager.Adapter.Dto;

public class CursorChangedEvent : INotificationEvent
{
	public NotificationEventKind Kind => NotificationEventKind.CursorChanged;
	public required string NextCursor { get; init; }
}
