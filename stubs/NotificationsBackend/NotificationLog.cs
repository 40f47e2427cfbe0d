/*
 * Stand-in for the notifications back end's store: an ordered, in-memory log of published
 * notifications and tombstones with their targeting, and the interaction reports received.
 */
using System.Globalization;
using NotificationsBackend.Grpc;

namespace NotificationsBackend;

public sealed class NotificationLog
{
    public const string DateFormat = "yyyy-MM-dd'T'HH:mm:ss.fffK";

    private readonly object _lock = new();
    private readonly List<Entry> _entries = [];
    private readonly List<ReportEventsRequest> _reports = [];

    /// <summary>
    /// Seconds a client is told to wait before it polls again.
    /// </summary>
    public int PollAfterSeconds { get; init; } = 30;

    public IReadOnlyList<ReportEventsRequest> Reports
    {
        get { lock (_lock) return _reports.ToArray(); }
    }

    /// <summary>
    /// Appends a notification; its id is the publisher's external id, or a new one.
    /// </summary>
    public string Publish(PublishNotificationRequest request)
    {
        var published = request.Notification ?? new PublishNotificationType();
        var now = DateTimeOffset.UtcNow;
        var notification = new Notification
        {
            Id = published.HasExternalId ? published.ExternalId : Guid.NewGuid().ToString("N"),
            Topic = published.Topic,
            Severity = published.HasSeverity ? published.Severity : "informational",
            Title = published.Title,
            Body = published.Body,
            CreatedAt = published.HasCreatedAt ? published.CreatedAt : now.ToString(DateFormat, CultureInfo.InvariantCulture),
            ExpiresAt = published.HasExpiresAt ? published.ExpiresAt : now.AddDays(30).ToString(DateFormat, CultureInfo.InvariantCulture),
            Presentation = published.Presentation ?? new Presentation()
        };
        if (published.HasIcon)
            notification.Icon = published.Icon;
        if (published.HasReportingToken)
            notification.ReportingToken = published.ReportingToken;
        notification.Actions.Add(published.Actions);
        notification.Localized.Add(published.Localized);

        Append(new NotificationEvent { Notification = notification }, [.. request.Users], [.. request.OperationalSystems], [.. request.Products]);
        return notification.Id;
    }

    /// <summary>
    /// Appends a tombstone for the notification with the external id, reaching the same clients.
    /// </summary>
    public bool PublishTombstone(PublishTombstoneRequest request)
    {
        Entry? target;
        lock (_lock)
            target = _entries.LastOrDefault(e => e.Event.Notification?.Id == request.ExternalId);
        if (target is null)
            return false;

        var tombstone = new Tombstone { Id = Guid.NewGuid().ToString("N"), TargetId = request.ExternalId };
        if (request.HasReason)
            tombstone.Reason = request.Reason;

        Append(new NotificationEvent { Tombstone = tombstone }, target.Users, target.OperatingSystems, target.Products);
        return true;
    }

    /// <summary>
    /// The events after the cursor (a sequence number as text, "" for the start) that target the
    /// polling client, at most limit of them (50 when unset).
    /// </summary>
    public PollResponse Poll(PollRequest request)
    {
        var after = string.IsNullOrEmpty(request.Cursor) ? 0 : long.Parse(request.Cursor, CultureInfo.InvariantCulture);
        var limit = request.HasLimit && request.Limit > 0 ? request.Limit : 50;
        var response = new PollResponse { Uid = request.Uid, PollAfterSeconds = PollAfterSeconds };
        var cursor = after;

        lock (_lock)
        {
            foreach (var entry in _entries.Where(e => e.Sequence > after))
            {
                if (response.Events.Count == limit)
                    break;

                cursor = entry.Sequence;
                if (Targets(entry, request))
                    response.Events.Add(entry.Event);
            }
        }

        response.NextCursor = cursor.ToString(CultureInfo.InvariantCulture);
        return response;
    }

    /// <summary>
    /// Raised with each interaction report received, after it is kept.
    /// </summary>
    public event Action<ReportEventsRequest>? Reported;

    public void Report(ReportEventsRequest request)
    {
        lock (_lock)
            _reports.Add(request);
        Reported?.Invoke(request);
    }

    private static bool Targets(Entry entry, PollRequest request)
        => (entry.Users.Length == 0 || entry.Users.Contains(request.Uid))
           && (entry.OperatingSystems.Length == 0 || entry.OperatingSystems.Contains(request.Os))
           && (entry.Products.Length == 0 || entry.Products.Contains(request.Product));

    private void Append(NotificationEvent @event, string[] users, string[] operatingSystems, string[] products)
    {
        lock (_lock)
            _entries.Add(new Entry(_entries.Count + 1, @event, users, operatingSystems, products));
    }

    private sealed record Entry(long Sequence, NotificationEvent Event, string[] Users, string[] OperatingSystems, string[] Products);
}
