/*
 * A button or link of a notification as the backend sent it.
 */
using Chaos.Serialization;

namespace Chaos.NotificationManager.Adapter.Dto;

public class NotificationAction
{
	public required string Id { get; init; }
	public required LocalizedString Label { get; init; }
	public required ParsedString<NotificationActionKind> Kind { get; init; }
	public required ParsedString<NotificationActionType> Type { get; init; }
	public Uri? Url { get; init; }
	public bool IsPrimary { get; init; }
}
