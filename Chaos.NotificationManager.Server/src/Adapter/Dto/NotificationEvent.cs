/*
 * A notification as the backend sent it; the enum-valued fields keep their wire text in
 * ParsedString.
 */
using Chaos.Serialization;

namespace Chaos.NotificationManager.Adapter.Dto;

public class NotificationEvent : INotificationEvent
{
	public NotificationEventKind Kind => NotificationEventKind.Notification;
	public required string Id { get; init; }
	public required string Topic { get; init; }
	public required ParsedString<NotificationSeverity> Severity { get; init; }
	public string? Icon { get; init; }
	public required LocalizedString Title { get; init; }
	public required LocalizedString Body { get; init; }
	public required DateTimeOffset CreatedAt { get; init; }
	public required DateTimeOffset ExpiresAt { get; init; }
	public string? ReportingToken { get; init; }
	public required IReadOnlyList<NotificationAction> Actions { get; init; }
	public NotificationPresentation Presentation { get; init; }
}
