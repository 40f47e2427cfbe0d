/*
 * The host's connection to the notification service: forwards the calls to NotificationApiClient
 * and, while ListenForEventsAsync runs, raises one .NET event per queued event.
 */
using Chaos.Diagnostics;
using Chaos.NotificationManager.Adapter.Client;
using Chaos.NotificationManager.Adapter.Dto;

namespace Chaos.NotificationManager;

/// <summary>
/// The host's link to the notification service. Calls from the host are forwarded to the API client
/// unchanged. ListenForEventsAsync reads the client's event stream and has Raise turn each event
/// into the matching .NET event, with its own arguments. A received toast carries a callback
/// through which the host asks for a toast window, and ToastOpened is raised only when the service
/// opens one. Events are raised only while ListenForEventsAsync is running, on the thread that
/// reads the stream.
/// </summary>
public sealed class NotificationManager : INotificationManager, IAsyncDisposable
{
	private readonly INotificationApiClient _client;

	public event EventHandler<ToastReceivedEventArgs>? ToastReceived;
	public event EventHandler<ToastDisplayEventArgs>? ToastOpened;
	public event EventHandler<ToastDisplayEventArgs>? ToastClosed;
	public event EventHandler<EventArgs>? MainWindowRequested;
	public event EventHandler<EventArgs>? MainWindowClosed;
	public event EventHandler<NotificationsChangedEventArgs>? NotificationsChanged;

	/// <summary>
	/// Connects to the service at endpoint, e.g. http://127.0.0.1:{port read from NotificationPortFile}.
	/// </summary>
	public NotificationManager(Uri endpoint, ILogSource logger)
	{
		// Disposing this manager disposes the client.
		_client = new NotificationApiClient(endpoint, logger);
	}

	/// <summary>
	/// Completes when the service closes the connection or when the token is cancelled.
	/// </summary>
	public async Task ListenForEventsAsync(CancellationToken cancellationToken = default)
	{
		// The stream stops either when the caller cancels or when the client's Completed token
		// fires.
		using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _client.Completed);

		// A cancellation caused by the connection completing ends the method normally. A
		// cancellation requested by the caller's token propagates to the caller.
		try
		{
			await foreach (var @event in _client.GetEventsAsync(cts.Token).ConfigureAwait(false))
				Raise(@event);
		}
		catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
		{
			// The connection completed.
		}
	}

	private void Raise(IEvent @event)
	{
		// Event types not listed here are ignored, and an event with no subscribers is skipped.
		switch (@event)
		{
			case Adapter.Dto.NotificationsChangedEvent e:
				NotificationsChanged?.Invoke(this, new NotificationsChangedEventArgs { UnreadCount = e.UnreadCount, MaxSeverity = e.MaxSeverity });
				break;
			case Adapter.Dto.ToastReceivedEvent e:
				ToastReceived?.Invoke(this, new ToastReceivedEventArgs(RequestToastWindowAsync) { Id = e.Id, Topic = e.Topic, Severity = e.Severity });
				break;
			case Adapter.Dto.ToastClosedEvent e:
				ToastClosed?.Invoke(this, new ToastDisplayEventArgs { TargetWindowHandle = e.TargetWindowHandle });
				break;
			case ProcessMainWindowRequestedEvent:
				MainWindowRequested?.Invoke(this, EventArgs.Empty);
				break;
			case ProcessMainWindowClosedEvent:
				MainWindowClosed?.Invoke(this, EventArgs.Empty);
				break;
		}

		// Captures the current event, which is always a toast event here because only the toast
		// case passes this callback.
		async Task<bool> RequestToastWindowAsync(long targetWindowHandle, AnchorPoint anchorPoint, Point offset, Theme theme, CancellationToken cancellationToken)
		{
			var toast = (Adapter.Dto.ToastReceivedEvent)@event;
			var response = await _client.RequestToastWindowAsync(toast.Id, targetWindowHandle, anchorPoint, offset, theme, cancellationToken).ConfigureAwait(false);

			// ToastOpened is raised only when the service reports that the window is open, and the
			// same answer is returned to the caller.
			if (response.WindowOpen)
				ToastOpened?.Invoke(this, new ToastDisplayEventArgs { TargetWindowHandle = targetWindowHandle });

			return response.WindowOpen;
		}
	}

	/// <summary>
	/// The service's answer says whether the main window opened.
	/// </summary>
	public Task<MainWindowOpenedResponse> RequestMainWindowAsync(Int64 windowHandle, PlacementRect placementRect,
		Theme theme, CancellationToken cancellationToken = default)
		=> _client.RequestMainWindowAsync(windowHandle, placementRect, theme, cancellationToken);

	public Task SendProductStartedEventAsync(ClientInfo clientInfo, CancellationToken cancellationToken = default)
		=> _client.SendProductStartedEventAsync(clientInfo, cancellationToken);

	public Task SendProductStoppedEventAsync(CancellationToken cancellationToken = default)
		=> _client.SendProductStoppedEventAsync(cancellationToken);

	/// <summary>
	/// Disposes the client that this manager created in its constructor.
	/// </summary>
	public ValueTask DisposeAsync() => _client.DisposeAsync();
}
