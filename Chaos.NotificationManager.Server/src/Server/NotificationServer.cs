/*
 * Hosts the gRPC endpoint in an ASP.NET Core WebApplication bound to a random loopback port and
 * tracks the set of connected notification targets. NotificationGrpcService calls
 * NotifyTargetConnectedAsync and NotifyTargetDisconnectedAsync around each session. Both methods
 * change the set under one semaphore, publish an array snapshot in Targets and raise
 * TargetsChanged. When the last target leaves, a two-minute timer on _gracePeriod stops the web
 * host unless another target connects first. StartAsync must run before clients can connect, and
 * it returns the port that was picked.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Chaos.Diagnostics;
using Chaos.Extensions;
using Chaos.NotificationManager.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.WindowsServices;
using Microsoft.Extensions.Logging;
using System.Net;
using static Chaos.Extensions.AwaitExtensions;

namespace Chaos.NotificationManager.Server;

sealed class NotificationServer : INotificationServer, IAsyncDisposable
{
    private readonly WebApplication _server;
    private Uri? _endpoint;
    private readonly HashSet<INotificationTarget> _notificationTargets = [];
    /// <summary>
    /// Serializes connect and disconnect, so set changes and TargetsChanged events happen one at a
    /// time and in order.
    /// </summary>
    private readonly SemaphoreSlim _syncRoot = new(1, 1);
    /// <summary>
    /// The shutdown timer is armed when the set empties and reset when a target connects; once it
    /// has fired it cannot be reset.
    /// </summary>
    private readonly CancellationTokenSource _gracePeriod = new();
    
    static readonly TimeSpan ShutdownGracePeriod = TimeSpan.FromMinutes(2);

    public event AsyncEventHandler<NotificationTargetsChanged>? TargetsChanged;

    public IReadOnlyCollection<INotificationTarget> Targets { get; private set; } = [];
    Uri? Endpoint
    {
        set => _endpoint = value;
    }

    public NotificationServer(ILifetimeScope rootLifetimeScope)
    {
        var builder = WebApplication.CreateBuilder();

        // The host's container is built as a child of the given Autofac root scope, so
        // NotificationGrpcService is resolved from it.
        builder.Host.UseServiceProviderFactory(new AutofacChildLifetimeScopeServiceProviderFactory(rootLifetimeScope));

        if (WindowsServiceHelpers.IsWindowsService())
        {
            builder.Host.UseWindowsService(options => options.ServiceName = "Chaos.NotificationCenter");
        }

        builder.Configuration.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Logging:LogLevel:Default"] = "Information",
            ["Logging:LogLevel:Microsoft.AspNetCore"] = "Warning"
        });

        builder.Services.AddGrpc();
        builder.Services.AddLogging(logging =>
        {
            logging.ClearProviders();
            logging.Services.AddSingleton<ILoggerProvider, LoggerProviderAdapter>();
        });

        // Port 0 lets the operating system pick a free port. HTTP/2 is set explicitly because gRPC
        // needs it, and without TLS Kestrel cannot negotiate it.
        builder.WebHost.UseKestrel(options =>
            options.Listen(IPAddress.Loopback, 0, listenOptions => listenOptions.Protocols = HttpProtocols.Http2));

        _server = builder.Build();
        _server.MapGrpcService<NotificationGrpcService>();
    }

    public async Task<uint> StartAsync(CancellationToken cancellationToken = default)
    {
        await SwitchToThreadPoolAsync(true);

        await _server.StartAsync(cancellationToken).ConfigureAwait(false);

        var serverAddressFeature = _server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!;

        var endpoint = Endpoint = new Uri(serverAddressFeature.Addresses.First());
        return (uint)endpoint.Port;
    }

    public async Task StopAsync(CancellationToken cancellationToken = default)
    {
        await SwitchToThreadPoolAsync(true);

        Endpoint = null;

        await _server.StopAsync(cancellationToken).ConfigureAwait(false);
    }

    public async Task WaitForShutdownAsync(CancellationToken cancellationToken = default)
    {
        await SwitchToThreadPoolAsync(true);

        await _server.WaitForShutdownAsync(cancellationToken).ConfigureAwait(false);
    }

    public async Task NotifyTargetConnectedAsync(INotificationTarget target, CancellationToken cancellationToken = default)
    {
        await _syncRoot.WaitAsync(cancellationToken);

        try
        {
            // A target that is already in the set is ignored and raises no event.
            if (!_notificationTargets.Add(target)) return;

            // TryReset stops a pending timer and drops the registered stop callback. It returns
            // false once the grace period has fired.
            if (!_gracePeriod.TryReset()) throw new InvalidOperationException("Shutdown can not be cancelled.");

            // Handlers get an array copy, so later set changes don't alter the collection they
            // were given.
            Targets = _notificationTargets.ToArray();

            // Handlers run while the semaphore is held.
            await (TargetsChanged?.InvokeAsync(
                this,
                new NotificationTargetsChanged
                {
                    Targets = Targets,
                    Connected = target
                },
                cancellationToken) ?? Task.CompletedTask);
        }
        finally
        {
            _syncRoot.Release();
        }
    }

    public async Task NotifyTargetDisconnectedAsync(INotificationTarget target, CancellationToken cancellationToken = default)
    {
        await _syncRoot.WaitAsync(cancellationToken);

        try
        {
            // A target that isn't in the set is ignored and raises no event.
            if (!_notificationTargets.Remove(target)) return;

            if (_notificationTargets.Count == 0)
            {
                // The WebApplication is passed as state, so the static callback captures nothing.
                _gracePeriod.Token.Register(static server => ((WebApplication)server!).StopAsync(CancellationToken.None), _server);

                // If no target connects within two minutes, the registered stop runs.
                _gracePeriod.CancelAfter(ShutdownGracePeriod);
            }

            Targets = _notificationTargets.ToArray();

            await (TargetsChanged?.InvokeAsync(
                this,
                new NotificationTargetsChanged
                {
                    Targets = Targets,
                    Disconnected = target
                },
                cancellationToken) ?? Task.CompletedTask);
        }
        finally
        {
            _syncRoot.Release();
        }
    }

    public async ValueTask DisposeAsync()
    {
        await SwitchToThreadPoolAsync(true);

        await _server.DisposeAsync().ConfigureAwait(false);
    }
}
