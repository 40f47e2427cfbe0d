/*
 * Result of a toast-window request: whether the service reports the window open.
 */
namespace Chaos.NotificationManager.Adapter.Dto;

internal class ToastWindowRequestedResponse
{
    public required bool WindowOpen { get; init; }
}
