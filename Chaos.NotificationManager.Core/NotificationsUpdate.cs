/*
 * One batch from a product's back-end feed: new or changed notifications, the ids of withdrawn
 * ones, and the cursor to resume after it.
 */
namespace Chaos.NotificationManager;

public sealed class NotificationsUpdate
{
    public required string Cursor { get; init; }
    public required IReadOnlyCollection<Notification> Notifications { get; init; }
    public required IReadOnlyCollection<string> Tombstones { get; init; }
    public required Product Product { get; init; }
}
