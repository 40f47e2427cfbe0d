/*
 * Runs a notification action the user picked. It logs the action, then opens the action's address
 * with the system's default handler when it is an http or https link. It then marks the
 * notification as actioned and reports the interaction to the provider.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Logging;

namespace Chaos.NotificationManager;

public class NotificationActionExecutor
{
    private readonly INotificationProvider notificationProvider;

    public NotificationActionExecutor(INotificationProvider notificationProvider)
    {
        this.notificationProvider = notificationProvider;
    }
    
    public void Execute(Product product, Notification notification, NotificationAction notificationAction)
    {
        Logger.TryGet(LogEventLevel.Information, nameof(NotificationActionExecutor))?.Log(
            this,
            "{id} executing action {id} for notification {id}",
            product.ProductId,
            notificationAction.ID,
            notification.ID);
        
        if (notificationAction.Type == NotificationActionType.Action)
        {
            // A missing Uri or another scheme opens nothing, but the notification is still marked
            // and reported.
            if (IsWebLink(notificationAction.Uri))
                Process.Start(new ProcessStartInfo(notificationAction.Uri.AbsoluteUri){ UseShellExecute = true });
        }

        // LocalState only moves forward here, so a state already at or past Actioned is kept.
        if (notification.LocalState < LocalState.Actioned)
            notification.LocalState = LocalState.Actioned;

        notificationProvider.ReportNotificationInteraction(new NotificationInteractionEventArgs(product, notification, InteractionKind.Action, notificationAction));
        
        static bool IsWebLink([NotNullWhen(true)] Uri? uri) => uri is not null && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }
}
