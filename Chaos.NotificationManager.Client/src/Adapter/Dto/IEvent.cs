/*
 * Marks the events the client queues for the host.
 */
namespace Chaos.NotificationManager.Adapter.Dto;

internal interface IEvent
{
}
