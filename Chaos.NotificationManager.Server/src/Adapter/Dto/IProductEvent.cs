/*
 * An event a connected product sends the service: start, stop, or a window request.
 */
namespace Chaos.NotificationManager.Adapter.Dto;

public interface IProductEvent
{
}
