/*
 * Interactions reported for a notification; a notification keeps the ones already reported.
 */
namespace Chaos.NotificationManager;

[Flags]
public enum InteractionKind
{
    None = 0,
    Clicked = 1,
    ActionInvoked = 2,
    Action = ActionInvoked,
    Dismissed = 4,
    Snoozed = 8,
    SeenByUser = 16
}
