/*
 * The rebuilt inbox's own deactivation, joined to OnDeactivated as the compiled inbox
 * (src/InboxWindow.axaml.cs, left out) joins it: the inbox closes when another window takes the
 * focus. Avalonia also raises Deactivated from within Close when the active window closes, where a
 * second Close would close the window twice, so the call is posted and runs after that close.
 */
using Avalonia.Threading;

namespace Chaos.NotificationManager;

public partial class InboxWindow
{
    private void Inbox_Deactivated(object? sender, EventArgs e)
        => Dispatcher.UIThread.Post(() => OnDeactivated(sender, e));
}
