using Avalonia.Controls;

namespace Chaos.NotificationManager;

/// <summary>
/// The inbox window. It shows the promoted notification, if there is one, above the notifications in the feed.
/// </summary>
public partial class InboxWindow : NotificationWindow
{
}
