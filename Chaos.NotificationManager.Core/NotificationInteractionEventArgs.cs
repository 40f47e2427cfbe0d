/*
 * A user's interaction with a notification shown for a product; Action is set for an action.
 */
namespace Chaos.NotificationManager;

public class NotificationInteractionEventArgs(Product product, Notification notification, InteractionKind interaction, NotificationAction? action = null) : EventArgs
{
    public Product Product { get; } = product;
    public Notification Notification { get; } = notification;
    public InteractionKind Interaction { get; } = interaction;
    public NotificationAction? Action { get; } = action;
}
