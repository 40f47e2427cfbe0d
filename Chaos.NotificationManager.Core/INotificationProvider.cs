/*
 * The service's notifications: fed by the products' back-end streams, changed by the user's
 * interactions, saved after each change.
 */
namespace Chaos.NotificationManager;

public interface INotificationProvider
{
    /// <summary>
    /// Raised after every save with all current notifications.
    /// </summary>
    event EventHandler<NotificationsChangedEventArgs>? NotificationsSaved;
    event EventHandler<NotificationInteractionEventArgs>? NotificationInteraction;
    event EventHandler? NotificationsReset;
    /// <summary>
    /// Raised when a snoozed notification's time has come; it is unhandled again.
    /// </summary>
    event EventHandler<NotificationEventArgs>? NotificationSnoozeComplete;

    IReadOnlyCollection<Notification> GetCurrentNotifications();

    /// <summary>
    /// Yields the current notifications first, then each batch of new ones; a notification with
    /// less than a minute left before it expires is left out.
    /// </summary>
    IAsyncEnumerator<IReadOnlyCollection<Notification>> GetNotificationEnumerator(CancellationToken cancellationToken);

    /// <summary>
    /// Reads the stream in the background until it ends, applying each update.
    /// </summary>
    void AddEventStream(IAsyncEnumerable<NotificationsUpdate> stream);

    /// <summary>
    /// Where the product's back-end feed resumes; null to start from the beginning.
    /// </summary>
    string? GetCursor(Product product);

    Notification? GetNotification(string id);

    void Save();

    void ReportNotificationInteraction(NotificationInteractionEventArgs interaction);
}
