/*
 * Runs end-to-end tests of the notification service resolved from BackendFixture's container, with
 * a NotificationManager acting as the product over gRPC on the port that StartAsync returns. The
 * main test walks one product session in order: the start event and target connection, a
 * notification from the back-end feed, summary and toast callbacks to the product, window requests
 * answered through the target's product events, and interactions reported and then flushed to the
 * back end after disconnect. The other tests check that a product stops listening when the service
 * stops, and how the IPC client handles an unknown request and a completed channel.
 */
using Autofac;
using Chaos.Diagnostics;
using Chaos.Grpc.Messaging;
using Chaos.NotificationManager.Adapter;
using Chaos.NotificationManager.Adapter.Client;
using Chaos.NotificationManager.Adapter.Dto;
using Chaos.NotificationManager.Services;
using Grpc.Net.Client;

namespace Chaos.NotificationManager.Server.Tests;

public class NotificationServerTests
{
    [Fact]
    public async Task ProductConnectsGetsNotificationOpensWindowsReportsInteractionsAndDisconnects()
    {
        await using var fixture = await BackendFixture.StartAsync();
        var server = fixture.Container.Resolve<INotificationServer>();
        var connected = new TaskCompletionSource<INotificationTarget>();
        var disconnected = new TaskCompletionSource<INotificationTarget>();
        // Keeps the first connected and the first disconnected target; TrySetResult ignores any
        // later ones.
        server.TargetsChanged += (_, e, _) =>
        {
            if (e.Connected is { } c) connected.TrySetResult(c);
            if (e.Disconnected is { } d) disconnected.TrySetResult(d);
            return Task.CompletedTask;
        };
        // The server picks the port, and the product connects to it on loopback.
        var port = await server.StartAsync();

        var product = new NotificationManager(new Uri($"http://127.0.0.1:{port}"), new LogSourceProvider().Create("Product"));
        var changed = new TaskCompletionSource<NotificationsChangedEventArgs>();
        var toast = new TaskCompletionSource<ToastReceivedEventArgs>();
        var toastOpened = new TaskCompletionSource<ToastDisplayEventArgs>();
        product.NotificationsChanged += (_, e) => changed.TrySetResult(e);
        product.ToastReceived += (_, e) => toast.TrySetResult(e);
        product.ToastOpened += (_, e) => toastOpened.TrySetResult(e);
        // Listening starts before the product sends anything and is awaited only at the end, after
        // the product is disposed.
        var listening = product.ListenForEventsAsync();

        await product.SendProductStartedEventAsync(BackendFixture.ClientInfo);
        var target = await connected.Task.WaitAsync(BackendFixture.Timeout);
        // Waits for the target to finish its own setup before reading its ClientInfo and feed.
        await target.EnsureInitializedAsync().WaitAsync(BackendFixture.Timeout);
        Assert.Equal(BackendFixture.ClientInfo, target.ClientInfo);

        // The back end's feed for this product brings the published notification.
        fixture.Publish("n1");
        NotificationEvent? notification = null;
        // Reads the target's feed from the start until the first NotificationEvent, skipping other
        // events such as cursor changes; the token ends the read after the shared timeout.
        await foreach (var e in target.GetNotificationEventsAsync(null).WithCancellation(new CancellationTokenSource(BackendFixture.Timeout).Token))
            if ((notification = e as NotificationEvent) is not null)
                break;
        Assert.Equal(("n1", "Title n1", NotificationSeverity.Important), (notification!.Id, notification.Title.Default, notification.Severity.Value));

        // Both calls go from the service to the product and land in the product's
        // NotificationsChanged and ToastReceived handlers set up above.
        await target.NotifyNotificationsChangedAsync(1, notification.Severity.Value);
        await target.NotifyToastReceivedAsync(notification.Id, notification.Topic, notification.Severity.Value);
        var summary = await changed.Task.WaitAsync(BackendFixture.Timeout);
        Assert.Equal((1, NotificationSeverity.Important), (summary.UnreadCount, summary.MaxSeverity));
        var received = await toast.Task.WaitAsync(BackendFixture.Timeout);
        Assert.Equal(("n1", "updates"), (received.Id, received.Topic));

        // Window requests reach the service as product events and are answered from there.
        await using var productEvents = target.GetProductEventsAsync().GetAsyncEnumerator();
        // The first product event is the start event sent earlier in the test.
        Assert.True(await productEvents.MoveNextAsync());
        Assert.IsType<ProductStartedEvent>(productEvents.Current);

        // Not awaited yet, because the request stays pending until the service side answers it
        // below.
        var inbox = product.RequestMainWindowAsync(42, new PlacementRect { Right = 800, Bottom = 600 }, Theme.Dark);
        Assert.True(await productEvents.MoveNextAsync());
        var inboxRequest = Assert.IsType<MainWindowRequestedEvent>(productEvents.Current);
        Assert.Equal((42L, 800d, Theme.Dark), (inboxRequest.WindowHandle, inboxRequest.PlacementRect.Right, inboxRequest.Theme));
        // Completing the request makes the product's task report that the window opened.
        inboxRequest.NotifyCompleted();
        Assert.True((await inbox.WaitAsync(BackendFixture.Timeout)).WindowOpened);

        var toastWindow = received.RequestToastWindowAsync(42, AnchorPoint.TopRight, new Point { X = 8, Y = 8 }, Theme.Light);
        Assert.True(await productEvents.MoveNextAsync());
        var toastRequest = Assert.IsType<ToastWindowRequestedEvent>(productEvents.Current);
        Assert.Equal(("n1", AnchorPoint.TopRight), (toastRequest.ToastId, toastRequest.AnchorPoint));
        // Cancelling instead makes the toast-window task return false, and ToastOpened is not
        // raised.
        toastRequest.NotifyCanceled();
        Assert.False(await toastWindow.WaitAsync(BackendFixture.Timeout));
        Assert.False(toastOpened.Task.IsCompleted);

        // Interactions are buffered and reach the back end when the product disconnects.
        foreach (var type in new[] { InteractionEventType.Seen, InteractionEventType.Clicked, InteractionEventType.Dismissed, InteractionEventType.Snoozed })
            await target.ReportInteractionAsync(new InteractionEvent
            {
                Type = type,
                NotificationId = "n1",
                Timestamp = DateTime.UtcNow,
                SnoozedUntil = type == InteractionEventType.Snoozed ? DateTime.UtcNow.AddHours(1) : null
            });
        // Nothing reaches the back end while the product is still connected.
        Assert.Empty(fixture.Log.Reports);

        // The stop event reaches the product events before the product disconnects.
        await product.SendProductStoppedEventAsync();
        Assert.True(await productEvents.MoveNextAsync());
        Assert.IsType<ProductStoppedEvent>(productEvents.Current);

        await product.DisposeAsync();
        // Disposing the product ends its listen task, and the server then drops the target.
        await listening.WaitAsync(BackendFixture.Timeout);
        Assert.Same(target, await disconnected.Task.WaitAsync(BackendFixture.Timeout));
        Assert.Empty(server.Targets);

        var deadline = DateTime.UtcNow + BackendFixture.Timeout;
        // Polls every 50 ms until the timeout, because the report reaches the log only some time
        // after the disconnect.
        while (fixture.Log.Reports.Count == 0 && DateTime.UtcNow < deadline)
            await Task.Delay(50);
        var report = Assert.Single(fixture.Log.Reports);
        // The test expects the report fields as lower-case strings that match ClientInfo.
        Assert.Equal(("device-1", "eltador", "sketchup", "linux"), (report.DeviceId, report.Product, report.HostName, report.Os));
        Assert.Equal(["seen", "clicked", "dismissed", "snoozed"], report.Events.Select(e => e.Type));
        Assert.All(report.Events, e => Assert.Equal("n1", e.NotificationId));

        await server.StopAsync();
    }

    [Fact]
    public async Task ProductStopsListeningWhenTheServiceStops()
    {
        await using var fixture = await BackendFixture.StartAsync();
        var server = fixture.Container.Resolve<INotificationServer>();
        var port = await server.StartAsync();
        await using var product = new NotificationManager(new Uri($"http://127.0.0.1:{port}"), new LogSourceProvider().Create("Product"));
        var listening = product.ListenForEventsAsync();
        await product.SendProductStartedEventAsync(BackendFixture.ClientInfo);

        // Stopping the service must end the product's listen task within the shared timeout.
        await server.StopAsync();
        await listening.WaitAsync(BackendFixture.Timeout);
    }

    [Fact]
    public async Task UnknownRequestGetsAnErrorReplyAndACompletedChannelRefusesCalls()
    {
        await using var fixture = await BackendFixture.StartAsync();
        var server = fixture.Container.Resolve<INotificationServer>();
        var port = await server.StartAsync();
        using var channel = GrpcChannel.ForAddress($"http://127.0.0.1:{port}");
        // Uses a raw IPC client on a two-way Connect call instead of NotificationManager, so the
        // test can send any request name.
        var call = new IpcService.IpcServiceClient(channel).Connect();
        await using var client = new IpcClient(new LogSourceProvider().Create("Product"), call.ResponseStream, call.RequestStream);
        // Runs in the background to receive the server's replies.
        var processing = client.ProcessRequestsAsync();

        var error = await Assert.ThrowsAsync<IpcCallException>(() =>
            client.InvokeAsync<Adapter.Grpc.ToastWindowRequestedRequest, Adapter.Grpc.ToastWindowRequestedResponse>("NoSuchRequest", new()));
        // The server answers an unknown request name with code -1 and a message naming
        // InvalidMethod.
        Assert.Equal(-1, error.Code);
        Assert.Contains("InvalidMethod", error.Message);

        await client.CompleteAsync();
        // SuppressThrowing lets the processing task end either way; only its completion matters
        // here.
        await processing.WaitAsync(BackendFixture.Timeout).ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
        // Once CompleteAsync has run, further calls are refused with status Completed.
        var refused = await Assert.ThrowsAsync<IpcException>(() => client.InvokeAsync("ProductStopped", new Adapter.Grpc.ProductStoppedEvent()));
        Assert.Equal(IpcStatus.Completed, refused.Status);
        await server.StopAsync();
    }
}
