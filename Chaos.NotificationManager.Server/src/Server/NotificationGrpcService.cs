/*
 * Runs each gRPC Connect call as one client session: it wraps the message stream in a
 * NotificationTarget and registers it with the INotificationServer. It keeps the call open until
 * host shutdown, client cancellation or target completion, then unregisters the target.
 */
using Chaos.Diagnostics;
using Chaos.Grpc.Messaging;
using Chaos.NotificationManager.Adapter.Client;
using Chaos.NotificationManager.Services;
using Grpc.Core;
using Microsoft.Extensions.Hosting;

namespace Chaos.NotificationManager.Server;

class NotificationGrpcService(
    IHostApplicationLifetime lifetime,
    INotificationServer server,
    INotificationBackendApiClient backendClient,
    ILogSourceProvider logger
) : IpcService.IpcServiceBase
{
    public override async Task Connect(IAsyncStreamReader<IpcMessage> reader, IServerStreamWriter<IpcMessage> writer, ServerCallContext context)
    {
        var logSource = logger.Create<NotificationTarget>();
        await using var localClient = new NotificationLocalApiClient(logSource, reader, writer);

        await using var target = new NotificationTarget(localClient, backendClient);

        using var disconnectCts = CancellationTokenSource.CreateLinkedTokenSource([
            lifetime.ApplicationStopping,
            context.CancellationToken,
            target.Completed
        ]);

        await server.NotifyTargetConnectedAsync(target, disconnectCts.Token);

        try
        {
            // An infinite delay ends only by throwing when the linked token is cancelled, so
            // reaching this point means the finally block runs on every exit.
            await Task.Delay(-1, disconnectCts.Token).ConfigureAwait(false);
        }
        finally
        {
            // Passes no token because the linked token is already cancelled here and would abort
            // the unregistration.
            await server.NotifyTargetDisconnectedAsync(target, default);
        }
    }
}
