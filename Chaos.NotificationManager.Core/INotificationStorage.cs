/*
 * Keeps the service's notifications and per-product cursors between runs.
 */
namespace Chaos.NotificationManager;

public interface INotificationStorage
{
    /// <summary>
    /// Null when nothing was stored yet.
    /// </summary>
    NotificationStore? Load();

    void Save(NotificationStore store);
}

public sealed class NotificationStore
{
    public List<Notification> Notifications { get; init; } = [];

    /// <summary>
    /// The back-end cursor per product id.
    /// </summary>
    public Dictionary<string, string> Cursors { get; init; } = [];
}
