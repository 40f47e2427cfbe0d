/*
 * The constructor of SnoozedEventArgs: the event raised is ToastWindow's bubbling Snoozed event.
 */
namespace Chaos.NotificationManager;

public partial class SnoozedEventArgs
{
    private SnoozedEventArgs(string dueTimeDescription)
        : base(ToastWindow.SnoozedEvent)
    {
        DueTimeDescription = dueTimeDescription;
    }
}
