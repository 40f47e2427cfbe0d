/*
 * The notifications back-end stand-in on a free loopback port, and a container registered as the
 * program registers it (CoreModule, DiagnosticModule, IntegrationModule) with the environments
 * pointed at the stand-in.
 */
using Autofac;
using Chaos.Diagnostics;
using Chaos.NotificationManager.Adapter.Dto;
using Chaos.WebServices.Endpoints;
using Google.Protobuf.WellKnownTypes;
using NotificationsBackend;
using NotificationsBackend.Grpc;

namespace Chaos.NotificationManager.Server.Tests;

/// <summary>
/// Built only through StartAsync, which starts the back end before building the container, so
/// Environments can take the back end's address.
/// </summary>
public sealed class BackendFixture : IAsyncDisposable
{
    /// <summary>
    /// The shared limit the server tests use when waiting for reads and events.
    /// </summary>
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

    /// <summary>
    /// The device and product the tests send in; its device id, product, host and OS are expected
    /// back in the back end's report log.
    /// </summary>
    public static ClientInfo ClientInfo { get; } = new()
    {
        DeviceId = "device-1",
        ProductName = ProductName.Eltador,
        ProductVersion = "1.2.3",
        ProductLanguage = "en-US",
        LicensingMode = LicensingMode.CloudLicensing,
        OperatingSystem = Adapter.Dto.OperatingSystem.Linux,
        OperatingSystemVersion = "6.1",
        HostName = HostName.SketchUp,
        HostVersion = "2024",
        Hardware = new Value()
    };

    private BackendFixture(NotificationsBackendServer backend, IContainer container)
    {
        Backend = backend;
        Container = container;
    }

    public NotificationsBackendServer Backend { get; }
    public IContainer Container { get; }
    public NotificationLog Log => Backend.Log;

    public static async Task<BackendFixture> StartAsync()
    {
        var backend = new NotificationsBackendServer(new NotificationLog { PollAfterSeconds = 1 });
        await backend.StartAsync();

        var builder = new ContainerBuilder();
        builder.RegisterModule<CoreModule>();
        builder.RegisterModule<DiagnosticModule>();
        builder.RegisterModule<IntegrationModule>();
        // Registered after the modules, so this IEnvironments, pointed at the back end's address,
        // is the one resolved; in Autofac the last registration for a service wins by default.
        builder.Register(c => new Environments(null, c.Resolve<ILogSourceProvider>().Create("Environments"), backend.Address.ToString()))
               .As<IEnvironments>();
        return new BackendFixture(backend, builder.Build());
    }

    public string Publish(string id, string severity = "important", string? product = "eltador")
    {
        var request = new PublishNotificationRequest
        {
            Notification = new PublishNotificationType
            {
                ExternalId = id,
                Topic = "updates",
                Severity = severity,
                Title = $"Title {id}",
                Body = $"Body {id}",
                Presentation = new Presentation { Display = "banner", DismissAllowed = true, SnoozeAllowed = true }
            }
        };
        // Passing null for product leaves Products empty in the request.
        if (product is not null)
            request.Products.Add(product);
        return Log.Publish(request);
    }

    public async ValueTask DisposeAsync()
    {
        // The container is disposed first and the back end after it, so services resolved from the
        // container stop before the server they talk to goes away.
        await Container.DisposeAsync();
        await Backend.DisposeAsync();
    }
}
