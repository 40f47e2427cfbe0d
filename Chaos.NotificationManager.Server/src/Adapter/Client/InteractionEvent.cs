/*
 * Records one user interaction with a notification for reporting. It holds the interaction type,
 * the notification and optional action ids, an optional reporting token, and times. Both time
 * setters convert to UTC on init, so the getters always return UTC values whatever kind the caller
 * passed.
 */
using System;
using Metadata = Chaos.NotificationManager.Adapter.Dto;

namespace Chaos.NotificationManager.Adapter.Client;

public class InteractionEvent
{
	private readonly DateTime timestamp;
	private readonly DateTime? snoozedUntil;

	public required InteractionEventType Type { get; init; }

	public required string NotificationId { get; init; }

	/// <summary>
	/// The token received via the <see cref="Dto.Notification.ReportingToken"/> property,
	/// which can be used to associate future interactions with a session.
	/// This should only be set if the latest received notification contained the <see cref="Dto.Notification.ReportingToken"/>.
	/// </summary>
	public string? ReportingToken { get; init; }

	/// <summary>
	/// The timestamp when the notification was interacted with.
	/// </summary>
	public required DateTime Timestamp
	{
		get => this.timestamp;
		// ToUniversalTime treats an Unspecified kind as local time, so a UTC value not marked as
		// UTC is shifted by the local offset.
		init => this.timestamp = value.ToUniversalTime();
	}

	/// <summary>
	/// Which action was opened by the interaction (or by default, when the action <see cref="Type"/> is set).
	/// </summary>
	public string? ActionId { get; init; }

	/// <summary>
	/// Only applies when the <see cref="Type"/> is <see cref="InteractionEventType.Snoozed"/>.
	/// Indicates until which time the notification should be snoozed,
	/// and does not resurface before that time has passed.
	/// </summary>
	public DateTime? SnoozedUntil
	{
		get => this.snoozedUntil;
		// Null passes through unchanged; only a set value is converted.
		init => this.snoozedUntil = value?.ToUniversalTime();
	}
}
