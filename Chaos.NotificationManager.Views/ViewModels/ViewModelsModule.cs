/*
 * Registers the view models and the notification provider they share; the provider is made once,
 * with the storage and log source the caller hands in.
 */
using Autofac;

namespace Chaos.NotificationManager.ViewModels;

public class ViewModelsModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<NotificationProvider>().As<INotificationProvider>().SingleInstance();
        builder.RegisterType<InboxViewModel>();
        builder.RegisterType<NotificationViewModel>();
    }
}
