/*
 * Holds the fixed event and message names the notification service and its clients exchange.
 * Clients must use the same strings. MainWindowRequested and MainWindowRequestedEvent hold the
 * same text, so they compare equal and match the same messages.
 */
namespace Chaos.NotificationManager.Adapter;

internal static class NotificationWebServiceOptions
{
    #region Nested type: MessageNames

    public static class MessageNames
    {
        public const string MainWindowClosedEvent = "MainWindowClosed";
        public const string MainWindowRequestedEvent = "MainWindowRequested";
        public const string NotificationsChangedEvent = "NotificationsChanged";
        public const string ProductStartedEvent = "ProductStarted";
        public const string ProductStoppedEvent = "ProductStopped";
        public const string ToastClosedEvent = "ToastClosed";
        public const string ToastReceivedEvent = "ToastReceived";
        public const string MainWindowRequested = "MainWindowRequested";
        public const string ToastWindowRequested = "ToastWindowRequested";
    }

    #endregion
}
