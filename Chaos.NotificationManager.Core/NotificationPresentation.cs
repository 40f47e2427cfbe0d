/*
 * Display mode plus dismiss and snooze permissions; unset values are Silent and false.
 */
namespace Chaos.NotificationManager;

public sealed class NotificationPresentation
{
    public NotificationDisplay Display { get; init; }
    public bool DismissAllowed { get; init; }
    public bool SnoozeAllowed { get; init; }
}
