/*
 * How prominently the backend wants a notification shown, from least to most.
 */
namespace Chaos.NotificationManager.Adapter.Dto;

public enum NotificationPresentationHint
{
	Passive,
	Normal,
	Banner,
	Attention
}
