/*
 * Registers the notification server and the backend API client as singletons. The client is built
 * by a factory that gathers its logger, HTTP provider and endpoint from the container, so these
 * dependencies must be registered by the time the client is first resolved.
 */
using Autofac;
using Chaos.Diagnostics;
using Chaos.NotificationManager.Adapter;
using Chaos.NotificationManager.Adapter.Client;
using Chaos.NotificationManager.Server;
using Chaos.WebServices;
using Chaos.WebServices.Endpoints;

namespace Chaos.NotificationManager;

/// <summary>
/// Registers NotificationManager services provided by assemblies in this application.
/// </summary>
public class IntegrationModule : Module
{
    /// <inheritdoc />
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<NotificationServer>()
               .As<INotificationServer>()
               .SingleInstance();

        // Because of SingleInstance, the factory delegate runs once, on first resolution, and
        // every consumer then shares that client.
        builder.Register(CreateBackendApiClient)
               .As<INotificationBackendApiClient>()
               .SingleInstance();
    }

    private static NotificationBackendApiClient CreateBackendApiClient(IComponentContext services)
    {
        var logSourceProvider = services.Resolve<ILogSourceProvider>();
        var environments = services.Resolve<IEnvironments>();
        var logSource = logSourceProvider.Create<NotificationBackendApiClient>();
        // This resolves the provider registered under the Authorization.No key, not the default
        // unkeyed IHttpProvider.
        var httpProvider = services.ResolveKeyed<IHttpProvider>(Authorization.No);
        // The backend endpoint is chosen from the resolved environments rather than passed in as
        // configuration.
        var endpoint = NotificationBackendWebServiceOptions.UseNotificationBackendEndpoint(environments);

        return new NotificationBackendApiClient(logSource, httpProvider, endpoint);
    }
}
