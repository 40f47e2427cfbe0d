/*
 * The local IPC endpoint products connect to, and the set of products connected to it.
 */
using Chaos.Extensions;
using Chaos.NotificationManager.Services;

namespace Chaos.NotificationManager.Server;

public interface INotificationServer
{
    event AsyncEventHandler<NotificationTargetsChanged>? TargetsChanged;

    IReadOnlyCollection<INotificationTarget> Targets { get; }

    /// <summary>
    /// Returns the loopback port the server listens on.
    /// </summary>
    Task<uint> StartAsync(CancellationToken cancellationToken = default);
    Task StopAsync(CancellationToken cancellationToken = default);
    Task WaitForShutdownAsync(CancellationToken cancellationToken = default);

    Task NotifyTargetConnectedAsync(INotificationTarget target, CancellationToken cancellationToken = default);
    Task NotifyTargetDisconnectedAsync(INotificationTarget target, CancellationToken cancellationToken = default);
}
