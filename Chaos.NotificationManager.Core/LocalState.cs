/*
 * What the user did with a notification on this machine. The order matters: states from Actioned
 * on are final for the action buttons.
 */
namespace Chaos.NotificationManager;

public enum LocalState
{
    Unhandled,
    Read,
    Dismissed,
    Snoozed,
    Action,
    Actioned,
    Succeeded,
    Cancelled
}
