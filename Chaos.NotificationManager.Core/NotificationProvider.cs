/*
 * Keeps the notifications by id and the back-end cursor per product. An update adds new
 * notifications, refreshes the content of known ones (keeping what the user did with them),
 * removes the ones its tombstones name, stores its cursor, saves, and hands the new notifications
 * to every open enumerator. A timer removes expired notifications and ends snoozes whose time has
 * come.
 */
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using Chaos.Diagnostics;
using Chaos.Utils;

namespace Chaos.NotificationManager;

/// <summary>
/// The two dictionaries and the subscriber list are only touched under _lock, and the events,
/// OnRemoved and the storage snapshot's event are raised after it is released. The constructor
/// loads the stored state once, then starts a timer running CheckTimes, which keeps firing until
/// Dispose. Stream tasks from AddEventStream run Apply, and timer ticks run CheckTimes. Either path
/// ends in Save, which writes a full snapshot and raises NotificationsSaved.
/// </summary>
public sealed class NotificationProvider : INotificationProvider, IDisposable
{
    /// <summary>
    /// The test in Showable is &gt;=, so 59 seconds left hides a notification and exactly 60 keeps
    /// it.
    /// </summary>
    private static readonly TimeSpan MinimumTimeToExpiry = TimeSpan.FromMinutes(1);
    /// <summary>
    /// Used as both first delay and period, so expiries and snooze ends are noticed up to 15
    /// seconds late.
    /// </summary>
    private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(15);

    private readonly object _lock = new();
    private readonly Dictionary<string, Notification> _notifications = [];
    private readonly Dictionary<string, string> _cursors = [];
    private readonly List<ChannelWriter<IReadOnlyCollection<Notification>>> _subscribers = [];
    private readonly INotificationStorage _storage;
    private readonly ILogSource _logger;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly ITimer _timer;

    public NotificationProvider(INotificationStorage storage, ILogSource logger, IDateTimeProvider? dateTimeProvider = null, ITimerFactory? timerFactory = null)
    {
        _storage = storage;
        _logger = logger;
        _dateTimeProvider = dateTimeProvider ?? new NativeDateTimeProvider();

        // A missing or unreadable store leaves both maps empty; duplicate ids in the stored list
        // keep the last one.
        if (storage.Load() is { } store)
        {
            foreach (var notification in store.Notifications)
                _notifications[notification.ID] = notification;
            foreach (var (productId, cursor) in store.Cursors)
                _cursors[productId] = cursor;
        }

        _timer = (timerFactory ?? new NativeTimerFactory()).Create(_ => CheckTimes(), null, CheckInterval, CheckInterval);
    }

    public event EventHandler<NotificationsChangedEventArgs>? NotificationsSaved;
    public event EventHandler<NotificationInteractionEventArgs>? NotificationInteraction;
    public event EventHandler? NotificationsReset;
    public event EventHandler<NotificationEventArgs>? NotificationSnoozeComplete;

    private DateTimeOffset Now => new(_dateTimeProvider.UtcNow, TimeSpan.Zero);

    public IReadOnlyCollection<Notification> GetCurrentNotifications()
    {
        lock (_lock)
            return _notifications.Values.OrderByDescending(n => n.CreatedAt).ToArray();
    }

    public IAsyncEnumerator<IReadOnlyCollection<Notification>> GetNotificationEnumerator(CancellationToken cancellationToken)
        => EnumerateNotifications(cancellationToken).GetAsyncEnumerator(cancellationToken);

    private async IAsyncEnumerable<IReadOnlyCollection<Notification>> EnumerateNotifications([EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // Nothing here runs until the first MoveNextAsync. Each enumerator gets its own unbounded
        // channel, so a slow reader never blocks Apply.
        var channel = Channel.CreateUnbounded<IReadOnlyCollection<Notification>>();
        // The snapshot and the registration share one lock, so no update falls between them or
        // arrives twice.
        lock (_lock)
        {
            channel.Writer.TryWrite(Showable(_notifications.Values));
            _subscribers.Add(channel.Writer);
        }

        try
        {
            // The writer is never completed, so this loop ends only on cancellation or disposal of
            // the enumerator.
            await foreach (var batch in channel.Reader.ReadAllAsync(cancellationToken).ConfigureAwait(false))
                yield return batch;
        }
        finally
        {
            lock (_lock)
                _subscribers.Remove(channel.Writer);
        }
    }

    public void AddEventStream(IAsyncEnumerable<NotificationsUpdate> stream)
    {
        // The task is not kept, so callers cannot await or stop it. An exception ends only this
        // stream and is logged; updates already applied stay.
        _ = Task.Run(async () =>
        {
            try
            {
                await foreach (var update in stream.ConfigureAwait(false))
                    Apply(update);
            }
            catch (Exception e)
            {
                _logger.Error(e, "A notification stream failed.");
            }
        });
    }

    private void Apply(NotificationsUpdate update)
    {
        var removed = new List<Notification>();
        lock (_lock)
        {
            var added = new List<Notification>();
            foreach (var notification in update.Notifications)
            {
                if (_notifications.TryGetValue(notification.ID, out var known))
                {
                    // A known id keeps its object and local state and is not sent to enumerators
                    // again.
                    known.UpdateContent(notification);
                }
                else
                {
                    _notifications[notification.ID] = notification;
                    added.Add(notification);
                }
            }

            // Tombstones run after additions, so a notification added and withdrawn in one update
            // is never sent; unknown ids are ignored.
            foreach (var id in update.Tombstones)
                if (_notifications.Remove(id, out var notification))
                    removed.Add(notification);

            // Stored even for an update with no notifications, so the feed resumes after this
            // batch.
            _cursors[update.Product.ProductId] = update.Cursor;

            var batch = Showable(added.Except(removed));
            if (batch.Count > 0)
                foreach (var subscriber in _subscribers)
                    subscriber.TryWrite(batch);
        }

        foreach (var notification in removed)
            notification.OnRemoved();

        Save();
    }

    public string? GetCursor(Product product)
    {
        lock (_lock)
            return _cursors.GetValueOrDefault(product.ProductId);
    }

    public Notification? GetNotification(string id)
    {
        lock (_lock)
            return _notifications.GetValueOrDefault(id);
    }

    public void Save()
    {
        IReadOnlyCollection<Notification> notifications;
        lock (_lock)
        {
            notifications = _notifications.Values.OrderByDescending(n => n.CreatedAt).ToArray();
            // The cursors are copied so later updates do not alter the store being written.
            _storage.Save(new NotificationStore { Notifications = [.. notifications], Cursors = new(_cursors) });
        }

        NotificationsSaved?.Invoke(this, new NotificationsChangedEventArgs(notifications));
    }

    public void ReportNotificationInteraction(NotificationInteractionEventArgs interaction)
    {
        var notification = interaction.Notification;
        // Flags accumulate: Clicked (1) then Dismissed (4) gives 5.
        notification.ReportedInteractions = (notification.ReportedInteractions ?? InteractionKind.None) | interaction.Interaction;
        NotificationInteraction?.Invoke(this, interaction);
        Save();
    }

    private void CheckTimes()
    {
        var now = Now;
        List<Notification> expired, snoozeCompleted;
        lock (_lock)
        {
            expired = _notifications.Values.Where(n => n.ExpiresAt <= now).ToList();
            foreach (var notification in expired)
                _notifications.Remove(notification.ID);

            // A null SnoozedUntil compares false, so a snooze without a time never ends here.
            snoozeCompleted = _notifications.Values.Where(n => n.LocalState == LocalState.Snoozed && n.SnoozedUntil <= now).ToList();
            foreach (var notification in snoozeCompleted)
            {
                notification.LocalState = LocalState.Unhandled;
                notification.SnoozedUntil = null;
            }
        }

        // A tick that changed nothing writes nothing to disk.
        if (expired.Count == 0 && snoozeCompleted.Count == 0)
            return;

        foreach (var notification in expired)
            notification.OnRemoved();
        foreach (var notification in snoozeCompleted)
            NotificationSnoozeComplete?.Invoke(this, new NotificationEventArgs(notification));

        Save();
    }

    private IReadOnlyCollection<Notification> Showable(IEnumerable<Notification> notifications)
    {
        var now = Now;
        return notifications.Where(n => n.ExpiresAt - now >= MinimumTimeToExpiry).OrderByDescending(n => n.CreatedAt).ToArray();
    }

    public void Dispose() => _timer.Dispose();
}
