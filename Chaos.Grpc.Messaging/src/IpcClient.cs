/*
 * Runs one end of a two-way message stream. Outgoing requests and events get a fresh id and are
 * written under a single-writer lock. Each then waits on a TaskCompletionSource kept in
 * _pendingRequests until ProcessRequestsAsync reads a reply with that id. The same read loop hands
 * incoming requests and events to handlers added by Subscribe and writes back a reply that echoes
 * the incoming id, so ProcessRequestsAsync must be running for any InvokeAsync to finish.
 * Completion is one-way: the first CompleteCoreAsync call cancels Completed, which ends pending
 * waits and the read loop, and later sends throw IpcException.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Chaos.Diagnostics;
using Google.Protobuf;
using Grpc.Core;

namespace Chaos.Grpc.Messaging;

public sealed class IpcClient : IAsyncDisposable
{
    /// <summary>
    /// Stamped on every outgoing message; incoming versions are not checked here.
    /// </summary>
    private const uint Version = 1;
    private const string UnknownMessageName = "[Unknown]";
    /// <summary>
    /// Code used for every error raised on this side rather than taken from a gRPC status.
    /// </summary>
    private const int UnknownErrorCode = -1;
    /// <summary>
    /// Cancelled once on completion and linked into every wait, so pending calls and the read loop
    /// stop together.
    /// </summary>
    private readonly CancellationTokenSource _completedCts = new();
    private readonly ConcurrentDictionary<string, Func<IpcEvent, CancellationToken, Task>> _eventHandlers = new();
    /// <summary>
    /// Decides whether completion also ends the outgoing stream; set by whichever constructor ran.
    /// </summary>
    private readonly bool _isServer;
    /// <summary>
    /// Keyed by the id of an outgoing message; the read loop removes the entry and sets the reply
    /// as its result.
    /// </summary>
    private readonly ConcurrentDictionary<uint, TaskCompletionSource<IpcMessage>> _pendingRequests = new();
    private readonly ConcurrentDictionary<string, Func<IpcRequest, CancellationToken, Task<IpcResponse>>> _requestHandlers = new();
    /// <summary>
    /// Guards both writes and completion, so a write never overlaps another write or the shutdown.
    /// It is not reentrant, so code that already holds it must call CompleteCoreAsync, not
    /// CompleteAsync.
    /// </summary>
    private readonly SemaphoreSlim _syncRoot = new(1, 1);
    /// <summary>
    /// Read without the lock by ThrowIfCompleted; volatile keeps that read current.
    /// </summary>
    private volatile bool _isCompleted;
    /// <summary>
    /// Starts at the maximum so the first Interlocked.Increment wraps to 0; ids then run 0, 1, 2
    /// and wrap again after uint.MaxValue.
    /// </summary>
    private uint _nextMessageId = uint.MaxValue;

    public ILogSource Logger { get; }
    public IAsyncStreamReader<IpcMessage> Reader { get; }
    public IAsyncStreamWriter<IpcMessage> Writer { get; }
    public CancellationToken Completed => _completedCts.Token;

    /// <summary>
    /// Client-side end; completion also calls CompleteAsync on this writer to end the request
    /// stream.
    /// </summary>
    public IpcClient(
        ILogSource logger,
        IAsyncStreamReader<IpcMessage> reader,
        IClientStreamWriter<IpcMessage> writer
    )
    {
        Logger = logger;
        Reader = reader;
        Writer = writer;
        _isServer = false;
    }

    /// <summary>
    /// Server-side end; the response stream has no completion call, so completion only cancels.
    /// </summary>
    public IpcClient(
        ILogSource logger,
        IAsyncStreamReader<IpcMessage> reader,
        IServerStreamWriter<IpcMessage> writer
    )
    {
        Logger = logger;
        Reader = reader;
        Writer = writer;
        _isServer = true;
    }

    /// <summary>
    /// Sends a named request and waits for the reply with the same id, converting the response
    /// bytes to TResponse. An error reply becomes IpcCallException with the peer's code, message
    /// and context.
    /// </summary>
    public async Task<TResponse> InvokeAsync<TRequest, TResponse>(
        string name,
        TRequest request,
        CancellationToken cancellationToken = default
    )
        where TRequest : IIpcMessage<TRequest>
        where TResponse : IIpcMessage<TResponse>
    {
        // Once the channel is completed, requests fail with status Failed, while events report
        // Completed.
        ThrowIfCompleted(IpcStatus.Failed);

        var message = new IpcMessage
        {
            Id = Interlocked.Increment(ref _nextMessageId),
            Version = Version,
            Request = new IpcRequest
            {
                Name = name,
                Content = request.ToByteString()
            }
        };

        var response = await InvokeCoreAsync(message, cancellationToken)
                       .ConfigureAwait(false);

        switch (response.ContentCase)
        {
            case IpcMessage.ContentOneofCase.Response:
            // An empty reply, which is what an event acknowledgment looks like, has no Response,
            // so it ends in InvalidDataException instead of a default value.
            case IpcMessage.ContentOneofCase.None:
                return response.Response?.Content.Deserialize<TResponse>() ?? throw new InvalidDataException();
            case IpcMessage.ContentOneofCase.Error:
                var errorMessage = $"Failed to send rpc request '{message.Request?.Name}[{message.Id}]'.";
                Logger.Error(errorMessage);
                throw new IpcCallException(
                    response.Error.Code,
                    response.Error.Message,
                    response.Error.Context
                );
            default:
                throw new IpcCallException(
                    UnknownErrorCode,
                    $"Expected a response message, but received a message with type {response.ContentCase} instead."
                );
        }
    }

    /// <summary>
    /// Sends a named event and waits for the peer's acknowledgment, a reply with no content; an
    /// error reply throws IpcCallException with the peer's details.
    /// </summary>
    public async Task InvokeAsync<TEvent>(
        string name,
        TEvent content,
        CancellationToken cancellationToken = default
    )
        where TEvent : IIpcMessage<TEvent>
    {
        ThrowIfCompleted(IpcStatus.Completed);

        using var cts = CancellationTokenSource.CreateLinkedTokenSource(
            cancellationToken,
            _completedCts.Token
        );

        var message = new IpcMessage
        {
            Id = Interlocked.Increment(ref _nextMessageId),
            Version = Version,
            Event = new IpcEvent
            {
                Name = name,
                Content = content.ToByteString()
            }
        };

        Logger.Debug($"Sending rpc event '{name}[{message.Id}]'");

        var response = await InvokeCoreAsync(message, cancellationToken)
                       .ConfigureAwait(false);

        switch (response.ContentCase)
        {
            // ProcessEventAsync on the other side answers a handled event with a message holding
            // only id and version, which arrives here with no content.
            case IpcMessage.ContentOneofCase.None:
                Logger.Debug($"Received acknowledgment of rpc event '{name}[{message.Id}]'");
                return;
            case IpcMessage.ContentOneofCase.Error:
                var errorMessage = $"Failed to send rpc event '{message.Event?.Name}[{message.Id}]'.";
                Logger.Error(errorMessage);
                throw new IpcCallException(
                    response.Error.Code,
                    response.Error.Message,
                    response.Error.Context
                );
            // A Response reply to an event is treated as a protocol error with code -1.
            default:
                throw new IpcCallException(
                    UnknownErrorCode,
                    $"Expected an empty response message, but received a message with type {response.ContentCase} instead."
                );
        }
    }

    /// <summary>
    /// This is the only reader of the stream, so replies to this side's calls arrive here along
    /// with incoming requests and events. It returns when the peer closes the stream and then
    /// completes the channel.
    /// </summary>
    public async Task ProcessRequestsAsync(CancellationToken cancellationToken = default)
    {
        ThrowIfCompleted(IpcStatus.Completed);

        using var cts = CancellationTokenSource.CreateLinkedTokenSource(
            cancellationToken,
            _completedCts.Token
        );

        // MoveNext returns false when the peer closes the stream, and MoveNextAsync also when the
        // stream fails (the peer stopped without closing it). Cancellation instead surfaces as an
        // exception from MoveNext, which is outside the try and ends the method without reaching
        // CompleteAsync.
        while (await MoveNextAsync(cts.Token)
                           .ConfigureAwait(false))
        {
            var message = Reader.Current;

            try
            {
                // Requests and events are handled one at a time in arrival order, so a slow
                // handler delays reading every later message, including replies.
                switch (message.ContentCase)
                {
                    case IpcMessage.ContentOneofCase.Request:
                        var requestResponse = await ProcessRequestAsync(message, cts.Token)
                                                    .ConfigureAwait(false);
                        // Replies go through PostCoreAsync so they share the write lock with
                        // outgoing calls.
                        await PostCoreAsync(requestResponse, cts.Token)
                            .ConfigureAwait(false);
                        break;
                    case IpcMessage.ContentOneofCase.Event:
                        var eventResponse = await ProcessEventAsync(message, cts.Token)
                                                .ConfigureAwait(false);
                        await PostCoreAsync(eventResponse, cts.Token)
                            .ConfigureAwait(false);
                        break;
                    case IpcMessage.ContentOneofCase.None:
                    case IpcMessage.ContentOneofCase.Response:
                    case IpcMessage.ContentOneofCase.Error:
                        // A reply whose id has no pending entry, because its wait already ended,
                        // is dropped without notice.
                        if (_pendingRequests.TryRemove(message.Id, out var tcs))
                        {
                            tcs.TrySetResult(message);
                            break;
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception e)
            {
                // Any failure, including a write failure raised as IpcCallException, is logged and
                // the loop moves on to the next message.
                Logger.Error(e, "Failed to process rpc message.");
            }
        }

        // Uses None so shutdown still runs after the caller's token is cancelled;
        // CompleteCoreAsync does nothing if completion already happened.
        await CompleteAsync(CancellationToken.None)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Reads the next message; a read that fails with the call's error (the peer gone without
    /// closing the stream) rather than the cancellation ends the stream as the peer's closing
    /// does, so that the read loop completes the channel.
    /// </summary>
    private async Task<bool> MoveNextAsync(CancellationToken cancellationToken)
    {
        try
        {
            return await Reader.MoveNext(cancellationToken)
                               .ConfigureAwait(false);
        }
        catch (RpcException e) when (!cancellationToken.IsCancellationRequested)
        {
            Logger.Error(e, "Failed to read rpc message.");
            return false;
        }
    }

    /// <summary>
    /// Turns an incoming request into its reply message. Every outcome reuses the request's id so
    /// the peer's pending wait is matched, and handler exceptions become error replies rather than
    /// being thrown.
    /// </summary>
    private async Task<IpcMessage> ProcessRequestAsync(
        IpcMessage message,
        CancellationToken cancellationToken
    )
    {
        Logger.Debug($"Received rpc request '{message.Request?.Name ?? UnknownMessageName}[{message.Id}]'");

        var request = message.Request;

        // A message without a request body is answered with an InvalidName error reply instead of
        // throwing.
        if (request?.Name is null)
        {
            var errorMessage = $"Failed to process rpc request '{UnknownMessageName}[{message.Id}]' (InvalidName).";
            Logger.Warning(errorMessage);
            return new IpcMessage
            {
                Id = message.Id,
                Version = Version,
                Error = new IpcError
                {
                    Code = UnknownErrorCode,
                    Message = errorMessage
                }
            };
        }

        // Unknown names produce an InvalidMethod error reply with code -1.
        if (!_requestHandlers.TryGetValue(request.Name, out var handler))
        {
            var errorMessage = $"Failed to process rpc request '{request.Name}[{message.Id}]' (InvalidMethod)";
            Logger.Warning(errorMessage);
            return new IpcMessage
            {
                Id = message.Id,
                Version = Version,
                Error = new IpcError
                {
                    Code = UnknownErrorCode,
                    Message = errorMessage
                }
            };
        }

        try
        {
            var response = await handler.Invoke(request, cancellationToken)
                                        .ConfigureAwait(false);

            Logger.Debug($"Processed rpc request '{request.Name}[{message.Id}]'");

            return new IpcMessage
            {
                Id = message.Id,
                Version = Version,
                Response = response
            };
        }
        catch (Exception e)
        {
            // The exception text, including its stack trace, is sent to the peer inside the error
            // message.
            var errorMessage = $"Failed to process rpc request '{request.Name}[{message.Id}]' (Unknown)";
            Logger.Warning(e, errorMessage);
            return new IpcMessage
            {
                Id = message.Id,
                Version = Version,
                Error = new IpcError
                {
                    Code = UnknownErrorCode,
                    Message = errorMessage + "\nStackTrace:\n" + e
                }
            };
        }
    }

    /// <summary>
    /// Mirrors ProcessRequestAsync for events, except that a handled event is answered with a
    /// message holding only id and version, which the sender reads as an acknowledgment.
    /// </summary>
    private async Task<IpcMessage> ProcessEventAsync(
        IpcMessage message,
        CancellationToken cancellationToken
    )
    {
        Logger.Debug($"Received rpc event '{message.Event?.Name ?? UnknownMessageName}[{message.Id}]'");

        var @event = message.Event;

        if (@event?.Name is null)
        {
            var errorMessage = $"Failed to process rpc event '{UnknownMessageName}[{message.Id}]' (InvalidName).";
            Logger.Warning(errorMessage);
            return new IpcMessage
            {
                Id = message.Id,
                Version = Version,
                Error = new IpcError
                {
                    Code = UnknownErrorCode,
                    Message = errorMessage
                }
            };
        }

        if (!_eventHandlers.TryGetValue(@event.Name, out var handler))
        {
            var errorMessage = $"Failed to process rpc event '{@event.Name}[{message.Id}]' (InvalidMethod)";
            Logger.Warning(errorMessage);
            return new IpcMessage
            {
                Id = message.Id,
                Version = Version,
                Error = new IpcError
                {
                    Code = UnknownErrorCode,
                    Message = errorMessage
                }
            };
        }

        try
        {
            await handler.Invoke(@event, cancellationToken)
                         .ConfigureAwait(false);

            Logger.Debug($"Processed rpc event '{@event.Name}[{message.Id}]'");

            // Leaving the content unset is what makes the sender see ContentCase None.
            return new IpcMessage
            {
                Id = message.Id,
                Version = Version
            };
        }
        catch (Exception e)
        {
            var errorMessage = $"Failed to process rpc event '{@event.Name}[{message.Id}]' (Unknown)";
            Logger.Warning(e, errorMessage);
            return new IpcMessage
            {
                Id = message.Id,
                Version = Version,
                Error = new IpcError
                {
                    Code = UnknownErrorCode,
                    Message = errorMessage + "\nStackTrace:\n" + e
                }
            };
        }
    }

    /// <summary>
    /// Registers a typed handler for a request name and returns false, keeping the existing
    /// handler, when the name is already taken. The map is concurrent, so handlers can be added
    /// while the read loop runs.
    /// </summary>
    public bool Subscribe<TRequest, TResponse>(
        string method,
        Func<TRequest, CancellationToken, Task<TResponse>> handler
    )
        where TRequest : IIpcMessage<TRequest>
        where TResponse : IIpcMessage<TResponse>
    {
        return _requestHandlers.TryAdd(
            method,
            async (
                request,
                cancellationToken
            ) =>
            {
                // Deserialization happens inside the wrapper, so bad content throws here and
                // ProcessRequestAsync turns it into an error reply.
                var response = await handler(request.Content.Deserialize<TRequest>(), cancellationToken)
                                   .ConfigureAwait(false);

                return new IpcResponse { Content = response.ToByteString() };
            }
        );
    }

    /// <summary>
    /// Same as the request overload, but the wrapped handler finishing without an exception is what
    /// signals success.
    /// </summary>
    public bool Subscribe<TEvent>(
        string method,
        Func<TEvent, CancellationToken, Task> handler
    )
        where TEvent : IIpcMessage<TEvent>
    {
        return _eventHandlers.TryAdd(
            method,
            async (
                @event,
                cancellationToken
            ) =>
            {
                await handler(@event.Content.Deserialize<TEvent>(), cancellationToken)
                    .ConfigureAwait(false);
            }
        );
    }

    /// <summary>
    /// Waits for any write in progress before shutting down; the caller's token can abandon that
    /// wait and leave the channel open.
    /// </summary>
    public async ValueTask CompleteAsync(CancellationToken cancellationToken = default)
    {
        await _syncRoot.WaitAsync(cancellationToken)
                       .ConfigureAwait(false);

        try
        {
            await CompleteCoreAsync()
                .ConfigureAwait(false);
        }
        finally
        {
            _syncRoot.Release();
        }
    }

    /// <summary>
    /// Completes the channel if it is still open, then disposes the lock instead of releasing it,
    /// so any later CompleteAsync or write throws ObjectDisposedException.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        await _syncRoot.WaitAsync(CancellationToken.None)
                       .ConfigureAwait(false);

        try
        {
            await CompleteCoreAsync()
                .ConfigureAwait(false);
        }
        finally
        {
            _syncRoot.Dispose();
        }
    }

    /// <summary>
    /// Shared send-and-wait for requests and events. For example, a request with id 5 is added to
    /// _pendingRequests, written, and awaited. When the loop reads a reply with id 5 it sets the
    /// result, and the finally removes the entry whichever way the wait ends.
    /// </summary>
    private async Task<IpcMessage> InvokeCoreAsync(
        IpcMessage message,
        CancellationToken cancellationToken = default
    )
    {
        ThrowIfCompleted(IpcStatus.Completed);

        using var cts = CancellationTokenSource.CreateLinkedTokenSource(
            cancellationToken,
            _completedCts.Token
        );

        var tcs = new TaskCompletionSource<IpcMessage>();

        // Added before the write so a reply that arrives before WriteAsync returns still finds its
        // waiter.
        _pendingRequests.TryAdd(
            message.Id,
            tcs
        );

        try
        {
            // Cancelling the caller's token or completing the channel cancels the wait, so the
            // await below throws OperationCanceledException.
            await using var registration = cts.Token.Register(
                obj => ((TaskCompletionSource<IpcMessage>)obj!).TrySetCanceled(),
                tcs
            )
                                              .ConfigureAwait(false);

            await PostCoreAsync(message, cts.Token)
                .ConfigureAwait(false);

            return await tcs.Task
                            .ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            // If the cancellation came from completion, the caller sees IpcException with Aborted
            // instead; otherwise the original cancellation is rethrown.
            ThrowIfCompleted(IpcStatus.Aborted);
            throw;
        }
        finally
        {
            _pendingRequests.TryRemove(message.Id, out _);
        }
    }

    /// <summary>
    /// Writes one at a time because a gRPC stream writer allows only one pending write. On
    /// RpcException the channel is completed and the error rethrown as IpcCallException, with the
    /// gRPC status code as its integer code and StatusCode and Detail in its context.
    /// </summary>
    private async Task PostCoreAsync(IpcMessage message, CancellationToken cancellationToken)
    {
        await _syncRoot.WaitAsync(cancellationToken)
                       .ConfigureAwait(false);

        try
        {
            await Writer.WriteAsync(message, cancellationToken)
                        .ConfigureAwait(false);
        }
        catch (RpcException e)
        {
            var errorMessage = message.ContentCase switch
            {
                IpcMessage.ContentOneofCase.Request => $"Failed to send rpc request '{message.Request?.Name}[{message.Id}]'.",
                IpcMessage.ContentOneofCase.Event => $"Failed to send rpc event '{message.Event?.Name}[{message.Id}]'.",
                IpcMessage.ContentOneofCase.Error => $"Failed to send rpc error '{message.Error?.Message}[{message.Id}]'.",
                _ => $"Failed to send rpc message '{message.ContentCase}[{message.Id}]'."
            };

            Logger.Error(e, errorMessage);

            // _syncRoot is already held here, so this calls CompleteCoreAsync directly;
            // CompleteAsync would wait on the same semaphore forever.
            await CompleteCoreAsync()
                .ConfigureAwait(false);

            throw new IpcCallException(
                (int)e.StatusCode,
                errorMessage,
                new Dictionary<string, string>
                {
                    ["StatusCode"] = e.StatusCode.ToString(),
                    ["Detail"] = e.Status.Detail
                },
                e
            );
        }
        finally
        {
            _syncRoot.Release();
        }
    }

    /// <summary>
    /// Runs at most once: Interlocked.Exchange returns the old flag, so only the call that flips it
    /// from false to true goes on.
    /// </summary>
    private async ValueTask CompleteCoreAsync()
    {
        if (Interlocked.Exchange(ref _isCompleted, true))
            return;

        // Cancels Completed, which ends every pending wait and the read loop through their linked
        // tokens.
        await _completedCts.CancelAsync()
                           .ConfigureAwait(false);

        if (!_isServer)
            await ((IClientStreamWriter<IpcMessage>)Writer).CompleteAsync()
                                                           .ConfigureAwait(false);
    }

    /// <summary>
    /// The caller picks the status to report. The check is a single flag read, so a call racing
    /// with completion can pass it and then fail on cancellation instead.
    /// </summary>
    private void ThrowIfCompleted(IpcStatus status = IpcStatus.Completed)
    {
        if (_isCompleted)
            throw new IpcException(status, "IpcClient is completed and can no longer process additional requests.");
    }
}
