/*
 * Registers default implementations of the time, file system, timer and HTTP services as
 * container-wide singletons. Each registration is a fallback: it yields to an earlier registration
 * of the same interface, which lets a host or test supply its own.
 */
using Autofac;
using Chaos.FileSystem;
using Chaos.Utils;
using Chaos.WebServices;

namespace Chaos.NotificationManager;

/// <summary>
/// Registers services provided by the core framework.
/// </summary>
public class CoreModule : Module
{
    /// <inheritdoc />
    protected override void Load(ContainerBuilder builder)
    {
        // IfNotRegistered only sees registrations made before this module loads, so a replacement
        // must be registered first to take effect.
        builder.RegisterType<NativeDateTimeProvider>()
               .As<IDateTimeProvider>()
               .IfNotRegistered(typeof(IDateTimeProvider))
               .SingleInstance();

        builder.RegisterType<NativeFileSystemProvider>()
               .As<IFileSystemProvider>()
               .IfNotRegistered(typeof(IFileSystemProvider))
               .SingleInstance();

        builder.RegisterType<NativeTimerFactory>()
               .As<ITimerFactory>()
               .IfNotRegistered(typeof(ITimerFactory))
               .SingleInstance();

        // One instance serves the plain IHttpProvider service and the Authorization.Yes and
        // Authorization.No keys (the latter is what IntegrationModule resolves), but the guard
        // checks only the unkeyed service.
        builder.RegisterType<HttpProvider>()
               .As<IHttpProvider>()
               .Keyed<IHttpProvider>(Authorization.Yes)
               .Keyed<IHttpProvider>(Authorization.No)
               .IfNotRegistered(typeof(IHttpProvider))
               .SingleInstance();
    }
}
