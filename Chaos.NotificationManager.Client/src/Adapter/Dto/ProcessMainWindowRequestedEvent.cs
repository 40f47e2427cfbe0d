/*
 * Empty queued event marking a main-window request received from the service.
 */
namespace Chaos.NotificationManager.Adapter.Dto;

internal class ProcessMainWindowRequestedEvent : IEvent
{
}
