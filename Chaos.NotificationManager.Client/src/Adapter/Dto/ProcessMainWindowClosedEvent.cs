/*
 * Empty queued event telling the host the service's main window closed.
 */
namespace Chaos.NotificationManager.Adapter.Dto;

internal class ProcessMainWindowClosedEvent : IEvent
{
}
