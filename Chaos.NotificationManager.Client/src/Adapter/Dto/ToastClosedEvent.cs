/*
 * Queued event naming, by handle, the window whose toast was closed.
 */
namespace Chaos.NotificationManager.Adapter.Dto;

internal class ToastClosedEvent : IEvent
{
    public required long TargetWindowHandle { get; init; }
}
