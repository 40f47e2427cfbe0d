/*
 * How a notification is shown, from least to most prominent: only in the inbox without a badge
 * (Silent), in the inbox (Inbox), as a toast (PreferToast, also named Toast), or as a modal window
 * (ForceToast, also named Modal). The back end's hints passive, normal, banner and attention map
 * onto them in that order.
 */
namespace Chaos.NotificationManager;

public enum NotificationDisplay
{
    Silent,
    Inbox,
    PreferToast,
    Toast = PreferToast,
    ForceToast,
    Modal = ForceToast
}
