/*
 * The server-side peer of NotificationApiClient over one Connect call wrapped in an IpcClient.
 * Incoming product events and window requests are turned into Dto events on an unbounded queue;
 * a window request is answered once the event's handler calls NotifyCompleted or NotifyCanceled.
 * Outgoing notices are sent as events the product acknowledges.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Channels;
using Chaos.Diagnostics;
using Chaos.Grpc.Messaging;
using Chaos.NotificationManager.Adapter.Dto;
using Grpc.Core;
using Names = Chaos.NotificationManager.Adapter.NotificationWebServiceOptions.MessageNames;

namespace Chaos.NotificationManager.Adapter.Client;

/// <summary>
/// One instance serves one product connection. The constructor registers four handlers on the
/// IpcClient and starts its request loop; each handler turns a Grpc message into a Dto event on
/// _eventQueue, which GetEventsAsync reads. The start event sets ClientInfo and releases
/// EnsureInitializedAsync. The two window handlers keep the product's request open until the reader
/// of the queued event completes its TaskCompletionSource. DisposeAsync disposes the IpcClient,
/// completes the queue and waits for the loop.
/// </summary>
internal sealed class NotificationLocalApiClient : INotificationLocalApiClient
{
    /// <summary>
    /// Several handlers may write at once but only one reader is allowed; writers never run the
    /// reader's continuation inline.
    /// </summary>
    private readonly Channel<IProductEvent> _eventQueue = Channel.CreateUnbounded<IProductEvent>(new UnboundedChannelOptions
    {
        SingleReader = true,
        SingleWriter = false,
        AllowSynchronousContinuations = false
    });

    /// <summary>
    /// RunContinuationsAsynchronously keeps waiters off the handler's thread.
    /// </summary>
    private readonly TaskCompletionSource _initialized = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private readonly IpcClient _client;
    private readonly Task _processing;
    private ClientInfo? _clientInfo;

    public NotificationLocalApiClient(ILogSource logger, IAsyncStreamReader<IpcMessage> reader, IServerStreamWriter<IpcMessage> writer)
    {
        _client = new IpcClient(logger, reader, writer);

        _client.Subscribe<Grpc.ProductStartedEvent>(Names.ProductStartedEvent, ProcessProductStartedEvent);
        _client.Subscribe<Grpc.ProductStoppedEvent>(Names.ProductStoppedEvent, ProcessProductStoppedEvent);
        _client.Subscribe<Grpc.MainWindowOpenedRequest, Grpc.MainWindowOpenedResponse>(Names.MainWindowRequested, ProcessMainWindowRequestedAsync);
        _client.Subscribe<Grpc.ToastWindowRequestedRequest, Grpc.ToastWindowRequestedResponse>(Names.ToastWindowRequested, ProcessToastWindowRequestedAsync);

        // Kept so DisposeAsync can wait for the loop to finish.
        _processing = Task.Run(() => _client.ProcessRequestsAsync());
    }

    [MemberNotNullWhen(true, nameof(ClientInfo))]
    public bool IsInitialized => _clientInfo is not null;
    public ClientInfo? ClientInfo => _clientInfo;
    public CancellationToken Completed => _client.Completed;

    public async Task EnsureInitializedAsync(CancellationToken cancellationToken = default)
    {
        // Either token ends the wait with OperationCanceledException; the linked source is
        // disposed after the wait.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, Completed);
        await _initialized.Task.WaitAsync(cts.Token).ConfigureAwait(false);
    }

    public Task NotifyMainWindowClosedAsync(CancellationToken cancellationToken = default)
        => _client.InvokeAsync(Names.MainWindowClosedEvent, new Grpc.MainWindowClosedEvent(), cancellationToken);

    public Task NotifyToastReceivedAsync(string id, string? topic, NotificationSeverity severity, CancellationToken cancellationToken = default)
        => _client.InvokeAsync(Names.ToastReceivedEvent, new Grpc.ToastReceivedEvent
        {
            Id = id,
            Topic = topic ?? string.Empty,
            Severity = severity
        }, cancellationToken);

    public Task NotifyToastClosedAsync(long targetWindowHandle, CancellationToken cancellationToken = default)
        => _client.InvokeAsync(Names.ToastClosedEvent, new Grpc.ToastClosedEvent { TargetWindowHandle = targetWindowHandle }, cancellationToken);

    public Task NotifyNotificationsChangedAsync(int unreadCount, NotificationSeverity? maxSeverity = null, CancellationToken cancellationToken = default)
    {
        var @event = new Grpc.NotificationsChangedEvent { UnreadCount = unreadCount };
        if (maxSeverity is { } severity)
            @event.MaxSeverity = severity;

        return _client.InvokeAsync(Names.NotificationsChangedEvent, @event, cancellationToken);
    }

    /// <summary>
    /// Ends when DisposeAsync completes the writer or the token is cancelled; with SingleReader
    /// set, only one enumeration may run at a time.
    /// </summary>
    public IAsyncEnumerable<IProductEvent> GetEventsAsync(CancellationToken cancellationToken = default)
        => _eventQueue.Reader.ReadAllAsync(cancellationToken);

    private async Task ProcessProductStartedEvent(Grpc.ProductStartedEvent @event, CancellationToken cancellationToken)
    {
        var clientInfo = new ClientInfo
        {
            DeviceId = @event.DeviceId,
            ProductName = @event.ProductName,
            ProductVersion = @event.ProductVersion,
            ProductLanguage = @event.ProductLanguage,
            LicensingMode = @event.LicensingMode,
            OperatingSystem = @event.OperatingSystem,
            OperatingSystemVersion = @event.OperatingSystemVersion,
            HostName = @event.HostName,
            HostVersion = @event.HostVersion,
            Hardware = @event.Hardware
        };

        // Set before queueing and before waiters are released, so code woken by
        // EnsureInitializedAsync sees it.
        _clientInfo = clientInfo;
        await _eventQueue.Writer.WriteAsync(new Dto.ProductStartedEvent { ClientInfo = clientInfo }, cancellationToken).ConfigureAwait(false);
        // A later start event replaces ClientInfo and queues another event, but this completes
        // only once.
        _initialized.TrySetResult();
    }

    private async Task ProcessProductStoppedEvent(Grpc.ProductStoppedEvent @event, CancellationToken cancellationToken)
    {
        await _eventQueue.Writer.WriteAsync(new Dto.ProductStoppedEvent(), cancellationToken).ConfigureAwait(false);
    }

    private async Task<Grpc.MainWindowOpenedResponse> ProcessMainWindowRequestedAsync(Grpc.MainWindowOpenedRequest request, CancellationToken cancellationToken)
    {
        // The product's request waits on this until the queued event is answered.
        var opened = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        // A request without a placement rectangle gets an empty one, so PlacementRect is never
        // null; the toast request below does the same for Offset.
        await _eventQueue.Writer.WriteAsync(new MainWindowRequestedEvent(opened)
        {
            WindowHandle = request.WindowHandle,
            PlacementRect = request.PlacementTargetRect ?? new PlacementRect(),
            Theme = request.Theme
        }, cancellationToken).ConfigureAwait(false);

        // WaitAsync throws OperationCanceledException if the call is cancelled before the event is
        // answered.
        return new Grpc.MainWindowOpenedResponse { WindowOpened = await opened.Task.WaitAsync(cancellationToken).ConfigureAwait(false) };
    }

    private async Task<Grpc.ToastWindowRequestedResponse> ProcessToastWindowRequestedAsync(Grpc.ToastWindowRequestedRequest request, CancellationToken cancellationToken)
    {
        var opened = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        await _eventQueue.Writer.WriteAsync(new ToastWindowRequestedEvent(opened)
        {
            TargetWindowHandle = request.TargetWindowHandle,
            ToastId = request.ToastId,
            AnchorPoint = request.AnchorPoint,
            Offset = request.Offset ?? new Point(),
            Theme = request.Theme
        }, cancellationToken).ConfigureAwait(false);

        return new Grpc.ToastWindowRequestedResponse { WindowOpen = await opened.Task.WaitAsync(cancellationToken).ConfigureAwait(false) };
    }

    public async ValueTask DisposeAsync()
    {
        // Completing the queue afterwards lets readers drain events already queued and then
        // finish.
        await _client.DisposeAsync().ConfigureAwait(false);
        _eventQueue.Writer.TryComplete();
        // Waits for the request loop without rethrowing its failure or cancellation.
        await _processing.ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
    }
}
