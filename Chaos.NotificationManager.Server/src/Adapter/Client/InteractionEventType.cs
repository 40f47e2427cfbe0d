/*
 * Five kinds of user interaction with a notification, from Seen to Snoozed.
 */
namespace Chaos.NotificationManager.Adapter.Client;

public enum InteractionEventType
{
	Seen,
	Clicked,
	ActionInvoked,
	Dismissed,
	Snoozed
}
