/*
 * Registers the notification windows and action executor with Autofac so each can be resolved by
 * its concrete type.
 */
using Autofac;

namespace Chaos.NotificationManager;

/// <summary>
/// Autofac module registering the notification manager's windows and notification action handling.
/// </summary>
public class ViewsModule : Module
{
    /// <inheritdoc />
    protected override void Load(ContainerBuilder builder)
    {
        // Autofac's default lifetime applies, so every resolve yields a new instance.
        builder.RegisterType<InboxWindow>();
        builder.RegisterType<ToastWindow>();
        builder.RegisterType<ModalNotificationWindow>();
        builder.RegisterType<SnoozeConfirmWindow>();
        builder.RegisterType<NotificationActionExecutor>();
    }
}
