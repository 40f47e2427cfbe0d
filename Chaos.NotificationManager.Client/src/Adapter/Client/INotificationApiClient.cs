/*
 * Internal contract implemented by NotificationApiClient: outgoing product and window calls plus a
 * stream of incoming events, released through DisposeAsync.
 */
using Chaos.NotificationManager.Adapter.Dto;
using System.Collections.Generic;

namespace Chaos.NotificationManager.Adapter.Client;

internal interface INotificationApiClient : IAsyncDisposable
{
	/// <summary>
	/// NotificationApiClient passes this through unchanged from its IPC client.
	/// </summary>
	CancellationToken Completed { get; }

    /// <summary>
    /// Backed by a single-reader queue, so only one enumeration should be active at a time; each
    /// event is delivered once.
    /// </summary>
    IAsyncEnumerable<IEvent> GetEventsAsync(CancellationToken cancellationToken = default);

    Task SendProductStartedEventAsync(ClientInfo clientInfo, CancellationToken cancellationToken = default);
    Task SendProductStoppedEventAsync(CancellationToken cancellationToken = default);
    Task<MainWindowOpenedResponse> RequestMainWindowAsync(Int64 windowHandle, PlacementRect placementRect,
        Theme theme, CancellationToken cancellationToken = default);
    Task<ToastWindowRequestedResponse> RequestToastWindowAsync(String toastId, Int64 targetWindowHandle,
		AnchorPoint anchorPoint, Point offset, Theme theme, CancellationToken cancellationToken = default);
}
