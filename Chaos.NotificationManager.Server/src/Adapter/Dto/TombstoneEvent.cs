/*
 * A notification event that withdraws the notification named by TargetId. Its own Id is separate,
 * the reason is optional, and Kind is always Tombstone.
 */
using Chaos.Serialization;
using Metadata = Chaos.NotificationManager.Adapter.Dto;

namespace Chaos.NotificationManager.Adapter.Dto;

public class TombstoneEvent : INotificationEvent
{
	public NotificationEventKind Kind => NotificationEventKind.Tombstone;
	public required string Id { get; init; }

	public required string TargetId { get; init; }
	public string? Reason { get; init; }
}
