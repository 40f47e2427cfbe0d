/*
 * One connected product as the service sees it: its local connection and its backend feed.
 */
using System.Diagnostics.CodeAnalysis;
using Chaos.NotificationManager.Adapter.Client;
using Chaos.NotificationManager.Adapter.Dto;

namespace Chaos.NotificationManager.Services;

public interface INotificationTarget
{
    [MemberNotNullWhen(true, nameof(ClientInfo))]
    bool IsInitialized { get; }
    ClientInfo? ClientInfo { get; }
    CancellationToken Completed { get; }

    Task EnsureInitializedAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Buffered; sent to the backend in batches.
    /// </summary>
    Task ReportInteractionAsync(InteractionEvent interaction, CancellationToken cancellationToken = default);

    Task NotifyMainWindowClosedAsync(CancellationToken cancellationToken = default);
    Task NotifyToastReceivedAsync(string id, string? topic, NotificationSeverity severity, CancellationToken cancellationToken = default);
    Task NotifyToastClosedAsync(long targetWindowHandle, CancellationToken cancellationToken = default);
    Task NotifyNotificationsChangedAsync(int unreadCount, NotificationSeverity? maxSeverity = null, CancellationToken cancellationToken = default);

    IAsyncEnumerable<INotificationEvent> GetNotificationEventsAsync(string? cursor, int batchSize = 50, CancellationToken cancellationToken = default);
    IAsyncEnumerable<IProductEvent> GetProductEventsAsync(CancellationToken cancellationToken = default);
}
