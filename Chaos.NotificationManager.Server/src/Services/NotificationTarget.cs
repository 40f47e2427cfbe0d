/*
 * Wraps a local client and a backend client behind one notification target. Window, toast and
 * unread-count calls pass straight to the local client. Notification events stream from the
 * backend using the local client's ClientInfo, and product events stream from the local client.
 * Interaction reports are buffered under a one-slot semaphore and sent to the backend once ten
 * accumulate. Disposal forces a final send of whatever remains.
 */
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

using Chaos.NotificationManager.Adapter.Client;
using Chaos.NotificationManager.Adapter.Dto;
using Chaos.Utils;

namespace Chaos.NotificationManager.Services;

internal sealed class NotificationTarget(INotificationLocalApiClient localClient, INotificationBackendApiClient backendClient) : AsyncDisposable, INotificationTarget
{
    private INotificationLocalApiClient localClient = localClient;
    private INotificationBackendApiClient backendClient = backendClient;
    /// <summary>
    /// One permit, so ReportInteractionAsync and DisposeAsync never touch _bufferedInteractions or
    /// flush at the same time.
    /// </summary>
    private readonly SemaphoreSlim _syncRoot = new(1, 1);

    /// <summary>
    /// Cleared only after the backend accepts a batch, so a failed send keeps every item for the
    /// next attempt.
    /// </summary>
    private readonly List<InteractionEvent> _bufferedInteractions = [];

    [MemberNotNullWhen(true, nameof(ClientInfo))]
    public bool IsInitialized => localClient.IsInitialized;
    public ClientInfo? ClientInfo => localClient.ClientInfo;
    public CancellationToken Completed => localClient.Completed;

    public async Task EnsureInitializedAsync(CancellationToken cancellationToken = default)
        => await localClient.EnsureInitializedAsync(cancellationToken).ConfigureAwait(false);

    public async Task ReportInteractionAsync(InteractionEvent interaction, CancellationToken cancellationToken = default)
    {
        await _syncRoot.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            _bufferedInteractions.Add(interaction);

            // With force false nothing is sent below ten items: the ninth report only buffers, and
            // the tenth sends all ten. After a failure, each later report retries with the whole,
            // larger list.
            await FlushReportInteractionEventsCoreAsync(false);
        }
        finally
        {
            _syncRoot.Release();
        }
    }

    public async Task NotifyMainWindowClosedAsync(CancellationToken cancellationToken = default)
        => await localClient.NotifyMainWindowClosedAsync(cancellationToken).ConfigureAwait(false);

    public async Task NotifyToastReceivedAsync(string id, string? topic, NotificationSeverity severity, CancellationToken cancellationToken = default)
        => await localClient.NotifyToastReceivedAsync(id, topic, severity, cancellationToken).ConfigureAwait(false);

    public async Task NotifyToastClosedAsync(long targetWindowHandle, CancellationToken cancellationToken = default)
        => await localClient.NotifyToastClosedAsync(targetWindowHandle, cancellationToken).ConfigureAwait(false);

    public async Task NotifyNotificationsChangedAsync(int unreadCount, NotificationSeverity? maxSeverity = null, CancellationToken cancellationToken = default)
        => await localClient.NotifyNotificationsChangedAsync(unreadCount, maxSeverity, cancellationToken).ConfigureAwait(false);

    public async IAsyncEnumerable<INotificationEvent> GetNotificationEventsAsync(string? cursor, int batchSize = 50, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // ClientInfo comes from the local client and is null until it is initialized, so
        // initialization must finish before the backend call.
        await EnsureInitializedAsync(cancellationToken).ConfigureAwait(false);
        await foreach (INotificationEvent notificationEvent in backendClient.GetEventsAsync(ClientInfo, cursor, batchSize, cancellationToken).ConfigureAwait(false))
        {
            yield return notificationEvent;
        }
    }

    public async IAsyncEnumerable<IProductEvent> GetProductEventsAsync([EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        await EnsureInitializedAsync(cancellationToken).ConfigureAwait(false);
        await foreach (IProductEvent productEvent in localClient.GetEventsAsync(cancellationToken))
        {
            yield return productEvent;
        }
    }

    private async ValueTask<bool> FlushReportInteractionEventsCoreAsync(bool force = false)
    {
        if (_bufferedInteractions.Count == 0)
            return false;

        // Without initialization there is no ClientInfo to send, so events stay buffered until a
        // later flush.
        if (!IsInitialized)
            return false;

        if (!force && _bufferedInteractions.Count < 10)
            return false;

        // A false result leaves the buffer intact and reports no error to the caller.
        bool result = await backendClient.TryReportInteractionEventsAsync(ClientInfo, _bufferedInteractions).ConfigureAwait(false);
        if (!result)
            return false;

        _bufferedInteractions.Clear();
        return true;
    }

    protected override async ValueTask DisposeAsync(bool disposing)
    {
        // Only the managed-dispose path flushes; otherwise nothing is done.
        if (!disposing)
            return;

        await _syncRoot.WaitAsync().ConfigureAwait(false);
        try
        {
            // Force sends any remainder below ten, but still only when initialized; if that send
            // fails, the items remain unsent when the instance goes away.
            await FlushReportInteractionEventsCoreAsync(true).ConfigureAwait(false);
        }
        finally
        {
            // Runs even if the flush throws, so the semaphore is always disposed.
            _syncRoot.Dispose();
        }
    }
}
