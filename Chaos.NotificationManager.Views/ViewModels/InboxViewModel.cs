/*
 * The inbox of one product: four sections over the provider's notifications (all not snoozed or
 * deleted, unread, snoozed, deleted), refreshed on every save, and what the inbox does to them.
 * Deleting a notification cancels it, which closes any window still showing it.
 */
using Avalonia.Threading;

namespace Chaos.NotificationManager.ViewModels;

public sealed class InboxViewModel : IDisposable
{
    /// <summary>
    /// Kept for the life of the process, so "do not show again" holds for every later inbox.
    /// </summary>
    private static bool _warnBeforeDeletingCriticalNotification = true;

    private readonly Product _product;
    private readonly INotificationProvider _notificationProvider;
    private List<Notification>? _shownBatch;

    public InboxViewModel(Product product, INotificationProvider notificationProvider)
    {
        _product = product;
        _notificationProvider = notificationProvider;

        AllNotifications = new(LocalisedStringKey.AllNotifications, n => n.LocalState is not (LocalState.Snoozed or LocalState.Cancelled));
        UnreadNotifications = new(LocalisedStringKey.UnreadNotifications, Notification.IsUnread);
        SnoozedNotifications = new(LocalisedStringKey.SnoozedNotifications, n => n.LocalState == LocalState.Snoozed);
        DeletedNotifications = new(LocalisedStringKey.DeletedNotifications, n => n.LocalState == LocalState.Cancelled);

        Refresh();
        _notificationProvider.NotificationsSaved += OnNotificationsSaved;
    }

    public NotificationSection AllNotifications { get; }
    public NotificationSection UnreadNotifications { get; }
    public NotificationSection SnoozedNotifications { get; }
    public NotificationSection DeletedNotifications { get; }

    public bool WarnBeforeDeletingCriticalNotification
    {
        get => _warnBeforeDeletingCriticalNotification;
        set => _warnBeforeDeletingCriticalNotification = value;
    }

    public void MarkNotificationsAsRead(IEnumerable<Notification> notifications)
    {
        foreach (var notification in notifications.Where(Notification.IsUnread).ToArray())
            notification.LocalState = LocalState.Read;

        _notificationProvider.Save();
    }

    public void DeleteNotification(Notification notification)
    {
        notification.LocalState = LocalState.Cancelled;
        _notificationProvider.Save();
    }

    public void SnoozeOneHour(Notification notification) => NotificationInteractions.SnoozeOneHour(_notificationProvider, _product, notification);

    public void SnoozeTomorrow(Notification notification) => NotificationInteractions.SnoozeTomorrow(_notificationProvider, _product, notification);

    /// <summary>
    /// Reports the notification as seen, at the end of the open batch if there is one.
    /// </summary>
    public void OnNotificationShown(Notification notification)
    {
        if (_shownBatch is { } batch)
            batch.Add(notification);
        else
            NotificationInteractions.ReportSeen(_notificationProvider, _product, notification);
    }

    /// <summary>
    /// Collects seen reports until the returned object is disposed.
    /// </summary>
    public IDisposable BeginBatchNotificationModification()
    {
        var batch = _shownBatch ??= [];
        return new Batch(() =>
        {
            if (_shownBatch != batch)
                return;

            _shownBatch = null;
            foreach (var notification in batch)
                NotificationInteractions.ReportSeen(_notificationProvider, _product, notification);
        });
    }

    public void Dispose() => _notificationProvider.NotificationsSaved -= OnNotificationsSaved;

    private void OnNotificationsSaved(object? sender, NotificationsChangedEventArgs e)
    {
        if (Dispatcher.UIThread.CheckAccess())
            Refresh();
        else
            Dispatcher.UIThread.Post(Refresh);
    }

    private void Refresh()
    {
        var notifications = _notificationProvider.GetCurrentNotifications();
        AllNotifications.Update(notifications);
        UnreadNotifications.Update(notifications);
        SnoozedNotifications.Update(notifications);
        DeletedNotifications.Update(notifications);
    }

    private sealed class Batch(Action onDispose) : IDisposable
    {
        public void Dispose() => onDispose();
    }
}
