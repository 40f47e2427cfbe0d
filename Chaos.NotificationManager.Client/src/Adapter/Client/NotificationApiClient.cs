/*
 * Talks to the notification service over one bidirectional gRPC call wrapped in an IpcClient.
 * Outgoing calls send product start and stop events and ask for the main window or a toast window,
 * mapping gRPC replies into Dto responses. Incoming messages are routed by name to private
 * handlers that turn them into Dto events and write them to an unbounded queue, which one consumer
 * drains through GetEventsAsync. DisposeAsync shuts the client down, completes the queue and
 * disposes the gRPC channel only when this instance created it.
 */
using Chaos.Diagnostics;
using Chaos.Grpc.Messaging;
using Chaos.NotificationManager.Adapter.Dto;
using Chaos.NotificationManager.Adapter.Grpc;
using Google.Protobuf.WellKnownTypes;
using Grpc.Net.Client;
using System.Collections.Generic;
using System.Threading.Channels;

namespace Chaos.NotificationManager.Adapter.Client;

internal sealed class NotificationApiClient : INotificationApiClient
{
	/// <summary>
	/// Unbounded, so handlers never wait for room; SingleReader allows only one reading enumeration
	/// at a time, while SingleWriter is false because several handlers write, and reader
	/// continuations never run inline on a handler's thread.
	/// </summary>
	private readonly Channel<IEvent> _eventQueue = Channel.CreateUnbounded<IEvent>(new UnboundedChannelOptions
	{
		SingleReader = true,
		SingleWriter = false,
		AllowSynchronousContinuations = false
	});

	/// <summary>
	/// False when this instance created the channel and must dispose it; true when the caller keeps
	/// ownership.
	/// </summary>
	private readonly Boolean _leaveOpen;
	private readonly IpcClient _client;
	private readonly GrpcChannel _channel;

	public CancellationToken Completed => _client.Completed;

	/// <summary>
	/// Creates its own channel for the endpoint and passes leaveOpen false, so DisposeAsync
	/// disposes it.
	/// </summary>
	public NotificationApiClient(Uri endpoint, ILogSource logger) : this(GrpcChannel.ForAddress(endpoint), logger, false)
	{
	}

	/// <summary>
	/// Opens the Connect streaming call immediately; with the default leaveOpen true the passed
	/// channel stays the caller's to dispose.
	/// </summary>
	public NotificationApiClient(GrpcChannel channel, ILogSource logger, Boolean leaveOpen = true)
	{
		_channel = channel;
		_leaveOpen = leaveOpen;

		var call = new IpcService.IpcServiceClient(_channel).Connect();
		_client = new IpcClient(logger, call.ResponseStream, call.RequestStream);

		// setup event handlers
		_client.Subscribe<MainWindowClosedEvent>("MainWindowClosed", ProcessMainWindowClosedEvent);
		// The name MainWindowRequested is also used by RequestMainWindowAsync for the outgoing
		// call.
		_client.Subscribe<MainWindowRequestedEvent>("MainWindowRequested", ProcessMainWindowRequestedEvent);
		_client.Subscribe<Grpc.NotificationsChangedEvent>("NotificationsChanged", ProcessNotificationsChangedEvent);
		_client.Subscribe<Grpc.ToastReceivedEvent>("ToastReceived", ProcessToastReceivedEvent);
		// All handlers are subscribed before the loop below starts, so no incoming message is
		// processed without its handler.
		_client.Subscribe<Grpc.ToastClosedEvent>("ToastClosed", ProcessToastClosedEvent);

		// start request/response loop
		_ = Task.Factory.StartNew(() => _client.ProcessRequestsAsync());
	}

	public async Task SendProductStartedEventAsync(ClientInfo clientInfo, CancellationToken cancellationToken = default)
	{
		await _client.InvokeAsync("ProductStarted", new ProductStartedEvent
		{
			DeviceId = clientInfo.DeviceId,
			ProductName = clientInfo.ProductName,
			ProductVersion = clientInfo.ProductVersion,
			ProductLanguage = clientInfo.ProductLanguage,
			LicensingMode = clientInfo.LicensingMode,
			OperatingSystem = clientInfo.OperatingSystem,
			OperatingSystemVersion = clientInfo.OperatingSystemVersion,
			HostName = clientInfo.HostName,
			HostVersion = clientInfo.HostVersion,
			Hardware = new Value()
		}, cancellationToken);
	}

	public async Task SendProductStoppedEventAsync(CancellationToken cancellationToken = default)
	{
		await _client.InvokeAsync("ProductStopped", new ProductStoppedEvent(), cancellationToken);
	}

	public async Task<Dto.MainWindowOpenedResponse> RequestMainWindowAsync(Int64 windowHandle,
		PlacementRect placementRect, Theme theme, CancellationToken cancellationToken = default)
	{
		// Sends the handle, placement and theme as a request/response call and copies only
		// WindowOpened into the Dto type returned to callers.
		var response = await _client.InvokeAsync<MainWindowOpenedRequest, Grpc.MainWindowOpenedResponse>(
			"MainWindowRequested", new MainWindowOpenedRequest
			{
				WindowHandle = windowHandle,
				PlacementTargetRect = placementRect,
				Theme = theme
			}, cancellationToken);

		return new Dto.MainWindowOpenedResponse
		{
			WindowOpened = response.WindowOpened
		};
	}

	public async Task<Dto.ToastWindowRequestedResponse> RequestToastWindowAsync(String toastId, Int64 targetWindowHandle,
		AnchorPoint anchorPoint, Point offset, Theme theme, CancellationToken cancellationToken = default)
	{
		var response = await _client.InvokeAsync<ToastWindowRequestedRequest, Grpc.ToastWindowRequestedResponse>(
			"ToastWindowRequested", new ToastWindowRequestedRequest
			{
				ToastId = toastId,
				TargetWindowHandle = targetWindowHandle,
				AnchorPoint = anchorPoint,
				Offset = offset,
				Theme = theme
			}, cancellationToken);

		return new Dto.ToastWindowRequestedResponse
		{
			WindowOpen = response.WindowOpen
		};
	}

	/// <summary>
	/// Each call returns a new enumeration over the same queue, so only one should run at a time;
	/// it ends once DisposeAsync completes the writer and the queue is empty.
	/// </summary>
	public IAsyncEnumerable<IEvent> GetEventsAsync(CancellationToken cancellationToken = default)
	{
		return _eventQueue.Reader.ReadAllAsync(cancellationToken);
	}

	// -- private handlers ---------------------------

	private async Task ProcessMainWindowClosedEvent(MainWindowClosedEvent @event, CancellationToken cancellationToken)
	{
		// Handlers only translate and enqueue; on an unbounded queue WriteAsync does not wait,
		// failing only on cancellation or after the writer is completed.
		await _eventQueue.Writer.WriteAsync(new ProcessMainWindowClosedEvent(), cancellationToken);
	}

	private async Task ProcessMainWindowRequestedEvent(MainWindowRequestedEvent @event, CancellationToken cancellationToken)
	{
		await _eventQueue.Writer.WriteAsync(new ProcessMainWindowRequestedEvent(), cancellationToken);
	}

	private async Task ProcessNotificationsChangedEvent(Grpc.NotificationsChangedEvent @event, CancellationToken cancellationToken)
	{
		// HasMaxSeverity separates an unset field from the default severity, so unread count 0
		// with no severity queues UnreadCount 0 and MaxSeverity null.
		await _eventQueue.Writer.WriteAsync(new Dto.NotificationsChangedEvent
		{
			UnreadCount = @event.UnreadCount,
			MaxSeverity = @event.HasMaxSeverity ? @event.MaxSeverity : null
		}, cancellationToken);
	}

	private async Task ProcessToastReceivedEvent(Grpc.ToastReceivedEvent @event, CancellationToken cancellationToken)
	{
		var queueEvent = new Dto.ToastReceivedEvent
		{
			Id = @event.Id,
			Topic = @event.Topic,
			Severity = @event.Severity
		};
		await _eventQueue.Writer.WriteAsync(queueEvent, cancellationToken);
	}

	private async Task ProcessToastClosedEvent(Grpc.ToastClosedEvent @event, CancellationToken cancellationToken)
	{
		var queueEvent = new Dto.ToastClosedEvent
		{
			TargetWindowHandle = @event.TargetWindowHandle,
		};
		await _eventQueue.Writer.WriteAsync(queueEvent, cancellationToken);
	}

	public async ValueTask DisposeAsync()
	{
		// The IPC client is disposed first, then the writer is completed so a running
		// GetEventsAsync enumeration finishes after draining what is queued.
		await _client.DisposeAsync().ConfigureAwait(false);
		_eventQueue.Writer.Complete();

		if (_leaveOpen == false)
		{
			_channel.Dispose();
		}
	}
}
