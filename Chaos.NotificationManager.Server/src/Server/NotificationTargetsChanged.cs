/*
 * Event data for TargetsChanged: the target snapshot after the change, plus the target that
 * connected or disconnected.
 */
using Chaos.NotificationManager.Services;

namespace Chaos.NotificationManager.Server;

public class NotificationTargetsChanged : EventArgs
{
	private readonly IReadOnlyCollection<INotificationTarget> _targets = [];

	public required IReadOnlyCollection<INotificationTarget> Targets { get => _targets; init => _targets = value; }
	public INotificationTarget? Connected { get; init; }
	public INotificationTarget? Disconnected { get; init; }
}
