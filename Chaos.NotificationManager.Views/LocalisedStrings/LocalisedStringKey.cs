/*
 * The names of the texts in LocalisedStrings.resx; LocalisedStringExtension looks them up by name.
 */
namespace Chaos.NotificationManager;

public enum LocalisedStringKey
{
    Cancel,
    Delete,
    DeleteCriticalNotificationBody,
    DeleteCriticalNotificationHeading,
    DoNotShowAgain,
    Earlier,
    InboxTitle,
    MarkAllAsRead,
    MarkAsRead,
    NotificationManagerUserInterface_NonServiceStartErrorDialog_Body,
    NotificationManagerUserInterface_NotificationDate_Now,
    NotificationManagerUserInterface_NotificationDate_Minutes,
    NotificationManagerUserInterface_NotificationDate_Hour,
    NotificationManagerUserInterface_NotificationDate_Hours,
    Notifications_SnoozedActionTemplate_Text1,
    Notifications_SnoozedActionTemplate_Text2,
    Settings,
    ShowLess,
    ShowMore,
    Snooze,
    SnoozeOneHour,
    SnoozeTomorrow,
    SnoozeUntilTomorrow,
    Today,
    snooze_confirm_title,
    snooze_feedback_,
    tomorrow,
    AllNotifications,
    UnreadNotifications,
    SnoozedNotifications,
    DeletedNotifications,
    NoNotificationsTitle,
    NoNotificationsMessage
}
