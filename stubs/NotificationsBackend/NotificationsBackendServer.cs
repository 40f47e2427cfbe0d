/*
 * Stand-in for the notifications back end: serves NotificationsService over HTTP/2 without TLS
 * on 127.0.0.1 (port 0 picks a free one).
 */
using System.Net;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace NotificationsBackend;

public sealed class NotificationsBackendServer : IAsyncDisposable
{
    private readonly WebApplication _app;

    public NotificationsBackendServer(NotificationLog log, int port = 0)
    {
        Log = log;
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.Services.AddGrpc();
        builder.Services.AddSingleton(log);
        builder.WebHost.UseKestrel(options =>
            options.Listen(IPAddress.Loopback, port, listen => listen.Protocols = HttpProtocols.Http2));
        _app = builder.Build();
        _app.MapGrpcService<NotificationsService>();
    }

    public NotificationLog Log { get; }

    public Uri Address { get; private set; } = null!;

    public async Task StartAsync(CancellationToken cancellationToken = default)
    {
        await _app.StartAsync(cancellationToken);
        Address = new Uri(_app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First());
    }

    public Task WaitForShutdownAsync(CancellationToken cancellationToken = default) => _app.WaitForShutdownAsync(cancellationToken);

    public async ValueTask DisposeAsync() => await _app.DisposeAsync();
}
