/*
 * A notification as the service keeps it: the back end's content plus what the user did with it
 * here (LocalState, SnoozedUntil, ReportedInteractions). Changes to the local fields raise
 * PropertyChanged; Removed is raised when a tombstone or expiry takes the notification away.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Chaos.NotificationManager;

public sealed class Notification : INotifyPropertyChanged
{
    private LocalState _localState;
    private DateTimeOffset? _snoozedUntil;
    private InteractionKind? _reportedInteractions;

    public required string ID { get; init; }
    public required DisplayString Title { get; set; }
    public required DisplayString Body { get; set; }
    public string? Icon { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset ExpiresAt { get; set; }
    public Severity Severity { get; set; }
    public string? ReportingToken { get; set; }
    public string? Topic { get; set; }
    public NotificationPresentation Presentation { get; set; } = new();
    public IReadOnlyList<NotificationAction> Actions { get; set; } = [];

    public LocalState LocalState
    {
        get => _localState;
        set => SetField(ref _localState, value);
    }

    public DateTimeOffset? SnoozedUntil
    {
        get => _snoozedUntil;
        set => SetField(ref _snoozedUntil, value);
    }

    /// <summary>
    /// The interactions already reported to the back end; null before the first.
    /// </summary>
    public InteractionKind? ReportedInteractions
    {
        get => _reportedInteractions;
        set => SetField(ref _reportedInteractions, value);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public event EventHandler? Removed;

    /// <summary>
    /// Unread means the user has not handled the notification in any way.
    /// </summary>
    public static bool IsUnread(Notification notification) => notification.LocalState == LocalState.Unhandled;

    internal void OnRemoved() => Removed?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Takes the back end's newer content, keeping what the user did here.
    /// </summary>
    internal void UpdateContent(Notification newer)
    {
        Title = newer.Title;
        Body = newer.Body;
        Icon = newer.Icon;
        CreatedAt = newer.CreatedAt;
        ExpiresAt = newer.ExpiresAt;
        Severity = newer.Severity;
        ReportingToken = newer.ReportingToken;
        Topic = newer.Topic;
        Presentation = newer.Presentation;
        Actions = newer.Actions;
    }

    private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return;

        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
