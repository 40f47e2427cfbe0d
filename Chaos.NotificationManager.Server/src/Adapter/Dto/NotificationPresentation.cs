/*
 * Holds how a notification is shown: a display hint wrapped in ParsedString, plus whether snoozing
 * and dismissing are allowed.
 */
using Chaos.Serialization;
using Metadata = Chaos.NotificationManager.Adapter.Dto;

namespace Chaos.NotificationManager.Adapter.Dto;

public readonly struct NotificationPresentation
{
	public ParsedString<NotificationPresentationHint> Display { get; init; }
	public bool SnoozeAllowed { get; init; }
	public bool DismissAllowed { get; init; }
}
