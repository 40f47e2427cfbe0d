/*
 * Public contract for the host: it raises .NET events for toasts, main-window changes and
 * notification counts, and sends product start and stop events and main-window requests.
 */
using Chaos.NotificationManager.Adapter.Dto;
using System.Runtime.CompilerServices;

namespace Chaos.NotificationManager;

public interface INotificationManager
{
	event EventHandler<ToastReceivedEventArgs>? ToastReceived;
	/// <summary>
	/// ToastOpened and ToastClosed share one argument type.
	/// </summary>
	event EventHandler<ToastDisplayEventArgs>? ToastOpened;
	event EventHandler<ToastDisplayEventArgs>? ToastClosed;
	event EventHandler<EventArgs>? MainWindowRequested;
	event EventHandler<EventArgs>? MainWindowClosed;
	event EventHandler<NotificationsChangedEventArgs>? NotificationsChanged;

	Task ListenForEventsAsync(CancellationToken cancellationToken = default);

	/// <summary>
	/// Unlike the internal client, no toast-window request is offered here.
	/// </summary>
	Task<MainWindowOpenedResponse> RequestMainWindowAsync(Int64 windowHandle, PlacementRect placementRect,
		Theme theme, CancellationToken cancellationToken = default);

	Task SendProductStartedEventAsync(ClientInfo clientInfo, CancellationToken cancellationToken = default);
	Task SendProductStoppedEventAsync(CancellationToken cancellationToken = default);
}
