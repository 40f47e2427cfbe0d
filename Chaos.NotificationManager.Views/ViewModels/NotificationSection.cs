/*
 * One tab of the inbox: the notifications that pass its filter, newest first, with the texts shown
 * for it and for its empty state.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Chaos.NotificationManager;

public sealed class NotificationSection(LocalisedStringKey title, Func<Notification, bool> filter) : INotifyPropertyChanged, IEnumerable<Notification>
{
    public LocalisedStringKey Title { get; } = title;

    public LocalisedStringKey EmptyTitle => LocalisedStringKey.NoNotificationsTitle;

    public LocalisedStringKey EmptyMessage => LocalisedStringKey.NoNotificationsMessage;

    public ObservableCollection<Notification> Items { get; } = [];

    public int Count => Items.Count;

    public bool HasItems => Items.Count > 0;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// A promoted notification would stand above the feed instead of being shown as a toast; the
    /// tabbed inbox has no such place, so none is promoted.
    /// </summary>
    public static bool IsPromoted(Notification notification) => false;

    internal void Update(IEnumerable<Notification> notifications)
    {
        var items = notifications.Where(filter).ToArray();
        if (items.SequenceEqual(Items))
            return;

        Items.Clear();
        foreach (var notification in items)
            Items.Add(notification);

        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasItems)));
    }

    public IEnumerator<Notification> GetEnumerator() => Items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
