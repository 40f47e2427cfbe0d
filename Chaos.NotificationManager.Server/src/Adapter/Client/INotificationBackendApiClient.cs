/*
 * The notification backend as the service uses it: a never-ending stream of notification,
 * tombstone and cursor events for one client, and interaction reports.
 */
using System.Runtime.CompilerServices;

namespace Chaos.NotificationManager.Adapter.Client;

public interface INotificationBackendApiClient
{
    Task<bool> TryReportInteractionEventsAsync(Dto.ClientInfo clientInfo,
                                               IReadOnlyCollection<InteractionEvent> events,
                                               CancellationToken cancellationToken = default);

    IAsyncEnumerable<Dto.INotificationEvent> GetEventsAsync(Dto.ClientInfo clientInfo,
                                                            string? cursor,
                                                            int batchSize = 50,
                                                            CancellationToken cancellationToken = default);
}
