/*
 * Connects client applications to the notification store. When the server reports a connection, a
 * per-connection event loop (ReadEvents) starts. It registers a TargetProduct for the connection,
 * opens the inbox or a toast on request, and drops the product when the client stops. Each
 * registered product runs two streams: one pushes toast notices for showable notifications to the
 * client, and the other feeds the client's notification events into the provider. Provider events
 * send out unread summaries, dispatch notifications whose snooze has ended, and restart toast
 * streams. _inboxShowTask and _toastShowTask order window display, so toasts wait for the inbox
 * and only one toast display runs at a time.
 */
using System.Collections.Concurrent;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives.PopupPositioning;
using Avalonia.Styling;
using Avalonia.Threading;
using Chaos.Diagnostics;
using Chaos.NotificationManager.Adapter.Client;
using Chaos.NotificationManager.Adapter.Dto;
using Chaos.NotificationManager.Server;
using Chaos.NotificationManager.Services;
using Chaos.NotificationManager.ViewModels;
using Chaos.NotificationManager.Views;
using Chaos.Utils;
using LocalState = Chaos.NotificationManager.LocalState;
using Point = Avalonia.Point;

namespace Chaos.NotificationManager;

public sealed partial class ProductManager
{
    private readonly INotificationProvider _notificationProvider;
    private readonly INotificationServer _server;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly ILogSource _logger;

    /// <summary>
    /// Holds one TargetProduct per connected target. An entry exists only from a
    /// ProductStartedEvent until a ProductStoppedEvent or a disconnect, and a second registration
    /// on the same target is rejected.
    /// </summary>
    private readonly ConcurrentDictionary<INotificationTarget, TargetProduct> _products = new();

    /// <summary>
    /// Completes when the current toast display finishes. While it is still running, new toast
    /// requests are queued instead of shown.
    /// </summary>
    private Task _toastShowTask = Task.CompletedTask;
    /// <summary>
    /// Task of the last inbox window. Toast streaming and snooze dispatch wait for it to finish
    /// before sending anything.
    /// </summary>
    private Task _inboxShowTask = Task.CompletedTask;

    /// <summary>
    /// Holds deferred toast requests, which are started one per finished toast display. Access is
    /// locked because the continuation that drains the queue runs apart from the request handlers.
    /// </summary>
    private readonly Queue<Action> _toastQueue = new();
    
    public ProductManager(INotificationProvider notificationProvider, INotificationServer server, IDateTimeProvider dateTimeProvider, ILogSource logger)
    {
        _notificationProvider = notificationProvider;
        _server = server;
        _dateTimeProvider = dateTimeProvider;
        _logger = logger;

        _notificationProvider.NotificationsSaved += OnNotificationsSaved;
        _notificationProvider.NotificationInteraction += OnNotificationInteraction;
        _notificationProvider.NotificationsReset += OnNotificationsReset;
        _notificationProvider.NotificationSnoozeComplete += OnNotificationSnoozeComplete; 
        _server.TargetsChanged += OnTargetsChanged;
    }

    private async Task OnTargetsChanged(object? sender, NotificationTargetsChanged args, CancellationToken cancellationToken)
    {
        // ReadEvents is started but not awaited, so this handler returns while the connection's
        // event loop keeps running until the client's event stream ends.
        if (args.Connected is { } connected)
        {
            _logger.Info($"Client {connected.GetHashCode()} connected.");
            ReadEvents(connected);
        }

        if (args.Disconnected is { } disconnected)
        {
            _logger.Info($"Client {disconnected.GetHashCode()} disconnected.");
            // A product still present here means no ProductStoppedEvent arrived. Disposing it
            // cancels its DisposeToken, which ends both of its streams.
            if (_products.Remove(disconnected, out var product))
            {
                product.Dispose();
                _logger.Warning($"Client {disconnected.GetHashCode()} disconnected without unregistering product '{product.ProductName}'.");
            }
        }
    }
    
    private void OnNotificationsSaved(object? sender, NotificationsChangedEventArgs e)
    {
        // Every connected target gets the unread summary, including targets that have not
        // registered a product. The sends are not awaited, and each one logs its own failure.
        foreach (var target in _server.Targets)
        {
            SendInboxStateToProduct(target, e.Notifications);
        }
    }
    
    private void OnNotificationSnoozeComplete(object? sender, NotificationEventArgs e)
    {
        // Dispatch waits until the current inbox task has finished. It then goes straight to every
        // registered product without passing through CanBeShown.
        _inboxShowTask.ContinueWith(_ => DispatchToAllProducts(e.Notification));
    }
    
    private void OnNotificationsReset(object? sender, EventArgs e)
    {
        foreach (var product in _products.Values)
        {
            // The new stream starts only after the product's current dispatch task ends, so two
            // streams never push toasts to the same product at once. Unwrap makes the stored task
            // track the new stream rather than the continuation.
            product.NotificationDispatchTask = (product.NotificationDispatchTask ?? Task.CompletedTask)
                .ContinueWith(_ => StreamNotificationsToProduct(product))
                .Unwrap();
        }
    }
    
    private async Task ReadEvents(INotificationTarget target)
    {
        // Events are handled one at a time in arrival order. Awaited window requests hold back
        // later events from the same client until the window has opened or the request has failed.
        await foreach (var @event in target.GetProductEventsAsync())
        {
            try
            {
                switch (@event)
                {
                    case ProductStartedEvent args:
                        OnProductStarted(target, args);
                        break;
                    case var _ when @event is ProductStoppedEvent:
                        // Drops the registration and disposes the product, so a later disconnect
                        // finds nothing to warn about.
                        if (_products.TryRemove(target, out var stoppedProduct))
                        {
                            stoppedProduct.Dispose();
                        }
                        break;
                    case MainWindowRequestedEvent args:
                        await OnMainWindowRequested(target, args);
                        break;
                    case ToastWindowRequestedEvent args:
                        await OnToastWindowRequestedAsync(target, args);
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failing handler is logged, and the loop goes on with the next event.
                _logger.Error(ex, $"Error while handling {@event.GetType().Name} event.");
            }
        }
    }

    private void OnProductStarted(INotificationTarget target, ProductStartedEvent args)
    {
        var product = new TargetProduct(target, args.ClientInfo);

        // TryAdd fails when the target already has a product. The new TargetProduct is then
        // discarded and the existing one keeps running.
        if (!_products.TryAdd(target, product))
        {
            _logger.Error($"Client {target.GetHashCode()} registered a product ('{args.ClientInfo.ProductName}') without unregistering its previous one ('{_products[target].ProductName}'). Ignoring this request.");
            return;
        }

        _logger.Info($"Client {target.GetHashCode()} registered product '{args.ClientInfo.ProductName}'.");
        // Sends the current unread summary before the streams start, so the client gets a count at
        // once.
        SendInboxStateToProduct(target, _notificationProvider.GetCurrentNotifications());

        product.NotificationDispatchTask = StreamNotificationsToProduct(product);
        // Second stream: notification events read from the client are handed to the provider,
        // resuming from the provider's cursor for this product.
        _notificationProvider.AddEventStream(GetNotificationUpdateStream(product));
    }

    private static DisplayString ToDisplayString(LocalizedString localizedString) => new(localizedString);

    private async Task StreamNotificationsToProduct(TargetProduct product)
    {
        await using var enumerator = _notificationProvider.GetNotificationEnumerator(product.DisposeToken);

        while (await enumerator.MoveNextAsync())
        {
            // Waits for any open inbox to finish. SuppressThrowing keeps a faulted or cancelled
            // inbox task from ending the stream, so the next line is what stops it on dispose.
            await _inboxShowTask.WaitAsync(product.DisposeToken).ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
            product.DisposeToken.ThrowIfCancellationRequested();
            
            // Each batch sends only showable notifications, ordered by Presentation.Display in
            // descending enum order.
            foreach (var notification in enumerator.Current.Where(CanBeShown).OrderByDescending(n => n.Presentation.Display))
            {
                try
                {
                   await product.Target.NotifyToastReceivedAsync(notification.ID, notification.Topic, ToSeverity(notification.Severity), product.DisposeToken);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch
                {
                    // Any failure other than cancellation skips the rest of this batch, and the
                    // loop then waits for the next batch.
                    break;
                }
            }
        }
    }

    private void DispatchToAllProducts(Notification notification)
    {
        foreach (var product in _products.Values)
        {
            // Sends are not awaited. Failures reach only the log, through the OnlyOnFaulted
            // continuation.
            product.Target
                .NotifyToastReceivedAsync(notification.ID, notification.Topic, ToSeverity(notification.Severity), product.DisposeToken)
                .ContinueWith(t => _logger.Error(t.Exception!.InnerException ?? t.Exception!, $"Failed to dispatch notification '{notification.ID}' to {product.Target.GetHashCode()} ('{product.ProductId}')"),
                    TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    private async Task SendInboxStateToProduct(INotificationTarget target, IReadOnlyCollection<Notification> notifications)
    {
        try
        {
            // For example, three unread notifications with Info, Error and Warning severities
            // report a count of 3 and the highest Severity value among them. With no unread
            // notifications the severity is null.
            var array = notifications.Where(Notification.IsUnread).ToArray();
            await target.NotifyNotificationsChangedAsync(array.Length, array.Length > 0 ? ToSeverity(array.Max(n => n.Severity)) : null);
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
        }
    }

    private async Task OnMainWindowRequested(INotificationTarget target, MainWindowRequestedEvent args)
    {
        try
        {
            // Without a registration the request is cancelled, so the client is not left waiting.
            if (!_products.TryGetValue(target, out TargetProduct product))
            {
                args.NotifyCanceled();

                _logger.Error($"Failed to open inbox window: requesting client ({target.GetHashCode()}) has not registered a product.");
                return;
            }

            // Completed by ShowInbox's callback once the window is open. The finally block also
            // uses it to decide whether a close notice is owed.
            var openedTcs = new TaskCompletionSource();

            // The inbox task is replaced right away, so streams and snooze dispatches that wait on
            // it afterwards wait for this window.
            _inboxShowTask = Dispatcher.UIThread.InvokeAsync(            
                async () =>
                {
                    var app = NotificationApp.Current;
                    if (app is null) throw new InvalidOperationException("Avalonia not running");

                    _logger.Info($"Opening inbox window for client {target.GetHashCode()} ({product.ProductName}).");

                    try
                    {
                        await app.ShowInbox(
                            product, 
                            ToThemeVariant(args.Theme), 
                            ToPixelRect(args.PlacementRect), 
                            _ => openedTcs.SetResult());
                    }
                    finally
                    {
                        // The client is told the inbox closed only when the window had actually
                        // opened.
                        if (openedTcs.Task.IsCompletedSuccessfully)
                        {
                            try
                            {
                                await target.NotifyMainWindowClosedAsync(CancellationToken.None);
                            }
                            catch (Exception ex)
                            {
                                _logger.Error(ex, $"Failed to notify target {target.GetHashCode()} ({product.ProductName}) about inbox closing.");
                            }
                        }
                    }
                });

            // Returns as soon as the window opens. If the UI task faults first, Unwrap rethrows
            // its exception and the catch cancels the request.
            await Task.WhenAny(_inboxShowTask, openedTcs.Task).Unwrap();
            args.NotifyCompleted();
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Failed to open inbox window.");
            args.NotifyCanceled();
        }
    }

    internal async Task OnToastWindowRequestedAsync(INotificationTarget target, ToastWindowRequestedEvent e)
    {
        const ConfigureAwaitOptions options = ConfigureAwaitOptions.SuppressThrowing;
        
        try
        {
            if (!_products.TryGetValue(target, out TargetProduct product))
            {
                _logger.Error($"Failed to open toast: requesting client ({target.GetHashCode()}) has not registered a product.");
                return;
            }

            // A zero window handle, an unknown ID or a notification that can no longer be shown
            // ends the request here without showing anything.
            if (e.TargetWindowHandle == 0
                || _notificationProvider.GetNotification(e.ToastId) is not { } notification
                || !CanBeShown(notification))
            {
                return;
            }

            // Only one toast display runs at a time. While one is running, the whole request is
            // replayed later from the queue, and the checks above run again at that point.
            lock (_toastQueue)
            {
                if (!_toastShowTask.IsCompleted)
                {
                    _logger.Info($"Enqueuing display of notification {e.ToastId}.");

                    _toastQueue.Enqueue(() => OnToastWindowRequestedAsync(target, e));

                    return;
                }
            }

            var openedTcs = new TaskCompletionSource();

            _toastShowTask = Dispatcher.UIThread.InvokeAsync(async () =>
            {
                // The client window may have closed while the request waited in the queue.
                if (!NotificationApp.IsWindowValid(e.TargetWindowHandle))
                {
                    throw new InvalidOperationException("Target window has closed.");
                }

                var nextTask = 
                    (NotificationApp.Current ?? throw new InvalidOperationException("No Avalonia application running."))
                    .DisplayNotificationAsync(
                        product, 
                        notification, 
                        ToThemeVariant(e.Theme), 
                        e.TargetWindowHandle, 
                        ToPopupAnchor(e.AnchorPoint), 
                        new Point(e.Offset.X, e.Offset.Y), 
                        _ => openedTcs.TrySetResult());

                // The notification is marked dismissed and unsnoozed as soon as display starts, so
                // CanBeShown rejects it in later streams and queued replays.
                notification.LocalState = LocalState.Dismissed;
                notification.SnoozedUntil = null;
                _notificationProvider.Save();

                try
                {
                    await nextTask;   
                }
                finally
                {
                    // NotifyToastClosedAsync is sent only when the toast actually opened.
                    // SuppressThrowing keeps a failed send from faulting the display task, and the
                    // catch covers a synchronous throw.
                    if (openedTcs.Task.IsCompletedSuccessfully)
                    {
                        try
                        {
                            await target.NotifyToastClosedAsync(e.TargetWindowHandle).ConfigureAwait(options);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex, $"Failed to notify target {target.GetHashCode()} ({product.ProductName}) about notification {e.ToastId} closing.");
                        }
                    }
                }
            });

            // When this display ends, at most one queued request is started. That request calls
            // this method again, which sets a new _toastShowTask and chains the next dequeue.
            _toastShowTask.ContinueWith(_ =>
            {
                Action action;

                lock (_toastQueue)
                {
                    _toastQueue.TryDequeue(out action!);
                }

                action?.Invoke();
            });

            // Waits until the toast has opened or the display task has ended. A fault from the
            // display task is rethrown here and logged.
            await Task.WhenAny(_toastShowTask, openedTcs.Task).Unwrap();
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
        }
        finally
        {
            // The outcome follows _toastShowTask rather than this particular request. It reports
            // Completed while any toast display is running, which covers queued requests, and
            // Canceled when none is, which covers failures and early returns.
            if (_toastShowTask.IsCompleted)
            {
                e.NotifyCanceled();
            }
            else
            {
                e.NotifyCompleted();
            }
        }
    }

    private static bool CanBeShown(Notification notification)
    {
        // A notification can be shown only if it is untouched locally, set for toast display and
        // not promoted by NotificationSection.
        bool isValidState =
            notification.LocalState == LocalState.Unhandled
            && notification.Presentation.Display is NotificationDisplay.PreferToast or NotificationDisplay.ForceToast;

        return isValidState && !NotificationSection.IsPromoted(notification);
    }

    /// <summary>
    /// Any value other than Theme.Dark maps to Light.
    /// </summary>
    private static ThemeVariant ToThemeVariant(Theme theme) => theme switch
    {
        Theme.Dark => ThemeVariant.Dark,
        _ => ThemeVariant.Light
    };

    /// <summary>
    /// The rect's corners become the two PixelPoints, with each coordinate cast to int.
    /// </summary>
    private static PixelRect ToPixelRect(PlacementRect rect)
    {
        return new PixelRect(
            new PixelPoint((int)rect.Left, (int)rect.Top),
            new PixelPoint((int)rect.Right, (int)rect.Bottom));
    }

    /// <summary>
    /// An unknown anchor throws NotSupportedException, which the toast request's catch logs.
    /// </summary>
    private static PopupAnchor ToPopupAnchor(AnchorPoint anchorPoint) => anchorPoint switch
    {
        AnchorPoint.TopRight => PopupAnchor.TopRight,
        AnchorPoint.BottomRight => PopupAnchor.BottomRight,
        AnchorPoint.TopLeft => PopupAnchor.TopLeft,
        AnchorPoint.BottomLeft => PopupAnchor.BottomLeft,
        _ => throw new NotSupportedException()
    };

    /// <summary>
    /// Severity.Error becomes Critical. Any unlisted value throws NotSupportedException.
    /// </summary>
    private static NotificationSeverity ToSeverity(Severity severity) => severity switch
    {
        Severity.Warning => NotificationSeverity.Important,
        Severity.Error => NotificationSeverity.Critical,
        Severity.Info => NotificationSeverity.Informational,
        _ => throw new NotSupportedException()
    };

    private sealed partial class TargetProduct : Product, IDisposable
    {
        /// <summary>
        /// Cancelled by Dispose. Every stream and send for this product uses its token.
        /// </summary>
        private readonly CancellationTokenSource _disposeCts;

        public ProductName ProductName { get; }
        
        public INotificationTarget Target { get; }
        
        public CancellationToken DisposeToken => _disposeCts.Token;

        /// <summary>
        /// Task of the current toast stream for this product. OnNotificationsReset chains the next
        /// stream onto it.
        /// </summary>
        public Task? NotificationDispatchTask { get; set; }


        /// <summary>
        /// Cancels first so token users stop, then disposes the source. After this, reading
        /// DisposeToken throws ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            _disposeCts.Cancel();
            _disposeCts.Dispose();
        }
    }
    
    /// <summary>
    /// Groups client events into updates: notifications and tombstones build up until a
    /// CursorChangedEvent yields them with the new cursor. For example, events N1, N2, tombstone x
    /// and cursor c yield one update with two notifications, tombstone x and cursor c.
    /// </summary>
    private async IAsyncEnumerable<NotificationsUpdate> GetNotificationUpdateStream(TargetProduct product)
    {
        var notifications = new List<Notification>();
        var tombstones = new HashSet<string>();

        await using var enumerator = product.Target.GetNotificationEventsAsync(_notificationProvider.GetCursor(product), 50, product.DisposeToken).GetAsyncEnumerator();

        while (!product.DisposeToken.IsCancellationRequested)
        {
            var hasNext = false;

            // A yield cannot sit inside a try that has a catch, so errors are handled here and the
            // stream just ends. Cancellation ends it silently and other errors are logged first.
            try
            {
                hasNext = await enumerator.MoveNextAsync().ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                yield break;
            }
            catch (Exception newEx)
            {
                _logger.Error(newEx, $"Failed to retrieve notification event from server for {product.ProductName}.");
                yield break;
            }

            // Events received after the last CursorChangedEvent are dropped when the stream ends.
            if (!hasNext) yield break;
            
            switch (enumerator.Current)
            {
                case NotificationEvent notification:
                    // Severity, Display, Kind and Type must be present. A missing one throws
                    // InvalidOperationException from .Value, out of the stream to its consumer.
                    notifications.Add(new Notification
                    {
                        ID = notification.Id,
                        Title = ToDisplayString(notification.Title),
                        Body = ToDisplayString(notification.Body),
                        Icon = notification.Icon,
                        ExpiresAt = notification.ExpiresAt,
                        CreatedAt = notification.CreatedAt,
                        Severity = notification.Severity!.Value.ToSeverity(),
                        ReportingToken = notification.ReportingToken,
                        Topic = notification.Topic,
                        Presentation = new NotificationPresentation
                        {
                            Display = notification.Presentation.Display!.Value.ToDisplay(),
                            DismissAllowed = notification.Presentation.DismissAllowed,
                            SnoozeAllowed = notification.Presentation.SnoozeAllowed
                        },
                        Actions =
                        [
                            .. notification.Actions.Select(
                                action => new NotificationAction
                                {
                                    ID = action.Id,
                                    Kind = action.Kind!.Value,
                                    Label = ToDisplayString(action.Label),
                                    Type = action.Type!.Value.ToActionType(),
                                    IsPrimary = action.IsPrimary,
                                    Uri = action.Url,
                                })
                        ]
                    });

                    break;
                case TombstoneEvent tombstone:
                    tombstones.Add(tombstone.TargetId);
                    break;
                case CursorChangedEvent cursorChanged:
                    yield return new NotificationsUpdate
                    {
                        Cursor = cursorChanged.NextCursor,
                        Notifications = notifications,
                        Tombstones = tombstones,
                        Product = product
                    };

                    // New collections are created because the yielded update keeps references to
                    // the old ones.
                    notifications = new List<Notification>();
                    tombstones = new HashSet<string>();
                    break;
            }
        }
    }

    private void OnNotificationInteraction(object? sender, NotificationInteractionEventArgs e)
    {
        // Only a TargetProduct created here carries a target to report back to.
        if (e.Product is not TargetProduct { Target: { } target })
        {
            _logger.Error("Received an interaction event from a product we didn't create!");
            return;
        }

        // Report is not awaited. ActionInvoked needs an action and Snoozed needs SnoozedUntil;
        // without them ArgumentException is thrown to the event raiser.
        void Report(InteractionKind interaction)
        {
            target.ReportInteractionAsync(new InteractionEvent
            {
                NotificationId = e.Notification.ID,
                ReportingToken = e.Notification.ReportingToken,
                Timestamp = _dateTimeProvider.UtcNow,
                Type = interaction switch
                {
                    InteractionKind.Clicked => InteractionEventType.Clicked,
                    InteractionKind.ActionInvoked => InteractionEventType.ActionInvoked,
                    InteractionKind.Dismissed => InteractionEventType.Dismissed,
                    InteractionKind.Snoozed => InteractionEventType.Snoozed,
                    InteractionKind.SeenByUser => InteractionEventType.Seen,
                    _ => throw new NotImplementedException(),
                },
                ActionId = interaction is InteractionKind.ActionInvoked ? e.Action?.ID ?? throw new ArgumentException(null, nameof(e)) : null,
                SnoozedUntil = interaction is InteractionKind.Snoozed ? (e.Notification.SnoozedUntil ?? throw new ArgumentException(null, nameof(e))).UtcDateTime : null
            });
        }
        
        // Combined flags that include Clicked are split into two reports, with the click first.
        // For example, Clicked | Dismissed reports Clicked and then Dismissed.
        if (e.Interaction.HasFlag(InteractionKind.Clicked) && e.Interaction != InteractionKind.Clicked)
        {
            Report(InteractionKind.Clicked);
            Report(e.Interaction & ~InteractionKind.Clicked);
            return;
        }
        
        // Single flags and combinations without Clicked are reported as they are. A combination
        // the switch does not list throws NotImplementedException.
        Report(e.Interaction);
    }
}
