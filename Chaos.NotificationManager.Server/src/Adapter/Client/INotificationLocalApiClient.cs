/*
 * The service's end of one product's connection: the product's events and window requests come
 * in through GetEventsAsync, and the service's notices go out through the Notify methods.
 * ClientInfo is set by the product's start event.
 */
using System.Diagnostics.CodeAnalysis;
using Chaos.NotificationManager.Adapter.Dto;

namespace Chaos.NotificationManager.Adapter.Client;

public interface INotificationLocalApiClient : IAsyncDisposable
{
    [MemberNotNullWhen(true, nameof(ClientInfo))]
    bool IsInitialized { get; }
    ClientInfo? ClientInfo { get; }
    CancellationToken Completed { get; }

    /// <summary>
    /// Completes once the product has announced its start; throws OperationCanceledException when
    /// the connection ends first.
    /// </summary>
    Task EnsureInitializedAsync(CancellationToken cancellationToken = default);

    Task NotifyMainWindowClosedAsync(CancellationToken cancellationToken = default);
    Task NotifyToastReceivedAsync(string id, string? topic, NotificationSeverity severity, CancellationToken cancellationToken = default);
    Task NotifyToastClosedAsync(long targetWindowHandle, CancellationToken cancellationToken = default);
    Task NotifyNotificationsChangedAsync(int unreadCount, NotificationSeverity? maxSeverity = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Backed by a single-reader queue: one enumeration at a time, each event delivered once.
    /// </summary>
    IAsyncEnumerable<IProductEvent> GetEventsAsync(CancellationToken cancellationToken = default);
}
