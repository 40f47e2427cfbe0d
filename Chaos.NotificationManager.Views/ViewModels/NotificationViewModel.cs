/*
 * One notification shown in a toast or modal window for a product: what the user does there is
 * recorded on the notification and reported through the provider.
 */
namespace Chaos.NotificationManager.ViewModels;

public sealed class NotificationViewModel(Product product, Notification notification, INotificationProvider notificationProvider)
{
    public Notification Notification { get; } = notification;

    public void OnNotificationShown() => NotificationInteractions.ReportSeen(notificationProvider, product, Notification);

    public void OnNotificationDismissed()
    {
        Notification.LocalState = LocalState.Dismissed;
        notificationProvider.ReportNotificationInteraction(new NotificationInteractionEventArgs(product, Notification, InteractionKind.Dismissed));
    }

    public void SnoozeOneHour() => NotificationInteractions.SnoozeOneHour(notificationProvider, product, Notification);

    public void SnoozeTomorrow() => NotificationInteractions.SnoozeTomorrow(notificationProvider, product, Notification);
}

/// <summary>
/// What the toast, modal and inbox windows share: seen reports and snoozing.
/// </summary>
internal static class NotificationInteractions
{
    public static void ReportSeen(INotificationProvider provider, Product product, Notification notification)
    {
        if (notification.ReportedInteractions?.HasFlag(InteractionKind.SeenByUser) ?? false)
            return;

        provider.ReportNotificationInteraction(new NotificationInteractionEventArgs(product, notification, InteractionKind.SeenByUser));
    }

    public static void SnoozeOneHour(INotificationProvider provider, Product product, Notification notification)
        => Snooze(provider, product, notification, DateTimeOffset.Now.AddHours(1));

    /// <summary>
    /// Until the start of tomorrow, local time.
    /// </summary>
    public static void SnoozeTomorrow(INotificationProvider provider, Product product, Notification notification)
        => Snooze(provider, product, notification, new DateTimeOffset(DateTime.Today.AddDays(1)));

    private static void Snooze(INotificationProvider provider, Product product, Notification notification, DateTimeOffset until)
    {
        notification.LocalState = LocalState.Snoozed;
        notification.SnoozedUntil = until;
        provider.ReportNotificationInteraction(new NotificationInteractionEventArgs(product, notification, InteractionKind.Snoozed));
    }
}
