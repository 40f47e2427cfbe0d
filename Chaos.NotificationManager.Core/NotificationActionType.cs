/*
 * What an action does: Action opens the action's Uri.
 */
namespace Chaos.NotificationManager;

public enum NotificationActionType
{
    Action
}
