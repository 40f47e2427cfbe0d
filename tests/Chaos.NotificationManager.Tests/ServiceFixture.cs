/*
 * The notification center started as Program's service path starts it (CoreModule and
 * DiagnosticModule, then NotificationApp.RunAvaloniaApp with Program.ConfigureServices and
 * Program.RunServerAsync), on Avalonia's headless platform instead of the desktop one, with the
 * back-end stand-in on a free loopback port and the data folder in a temporary directory.
 * Products connect to it through 013's client.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Threading;
using Chaos.Diagnostics;
using Chaos.NotificationManager.Adapter;
using Chaos.NotificationManager.Adapter.Dto;
using NotificationsBackend;
using NotificationsBackend.Grpc;
using ProductClient = Chaos.NotificationManager.NotificationManager;

namespace Chaos.NotificationManager.Tests;

/// <summary>
/// InitializeAsync starts the service on its own background thread and waits for the service's
/// port. DisposeAsync shuts it down, then removes the back end and the data folder.
/// </summary>
public sealed class ServiceFixture : IAsyncLifetime
{
    /// <summary>
    /// One timeout for every wait, both in the fixture and in the tests that import it statically.
    /// </summary>
    public static readonly TimeSpan WaitTimeout = TimeSpan.FromSeconds(20);

    /// <summary>
    /// RunContinuationsAsynchronously stops awaiting test code from continuing on the Avalonia
    /// thread that completes these sources, where it would run inside the UI loop.
    /// </summary>
    private readonly TaskCompletionSource<IComponentContext> _started = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private readonly TaskCompletionSource<int> _exited = new(TaskCreationOptions.RunContinuationsAsynchronously);
    /// <summary>
    /// A GUID makes the data folder unique for each fixture instance.
    /// </summary>
    private readonly string _dataHome = Path.Combine(Path.GetTempPath(), "notification-center-tests-" + Guid.NewGuid().ToString("N"));

    public NotificationsBackendServer Backend { get; } = new(new NotificationLog { PollAfterSeconds = 1 });
    public IComponentContext Services { get; private set; } = null!;
    public uint Port { get; private set; }

    public async Task InitializeAsync()
    {
        // Set before the service starts, so its data is written under the temporary folder that
        // DisposeAsync deletes.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
        await Backend.StartAsync();
        // Backend.Address is read only after StartAsync has returned.
        Environment.SetEnvironmentVariable("CHAOS_ENDPOINT_BASE_URL", Backend.Address.ToString());

        // RunAvaloniaApp keeps the calling thread until shutdown, so the app gets a dedicated
        // thread. IsBackground stops a hung loop from keeping the test process alive.
        var thread = new Thread(() =>
        {
            try
            {
                var builder = new ContainerBuilder();
                builder.RegisterModule<CoreModule>();
                builder.RegisterModule<DiagnosticModule>();
                using var container = builder.Build();
                // RunAvaloniaApp's return value, the exit code, completes _exited.
                _exited.TrySetResult(NotificationApp.RunAvaloniaApp(
                    [],
                    AppBuilder.Configure<NotificationApp>().UseHeadless(new AvaloniaHeadlessPlatformOptions()),
                    container,
                    Program.ConfigureServices,
                    async (services, cancellationToken) =>
                    {
                        // Completed when the server callback starts, which hands the tests the
                        // container the service resolves from.
                        _started.TrySetResult(services);
                        await Program.RunServerAsync(services, cancellationToken);
                    }));
            }
            catch (Exception e)
            {
                // A failure during setup or run faults both sources, so InitializeAsync and
                // DisposeAsync fail at once instead of waiting out the timeout.
                _started.TrySetException(e);
                _exited.TrySetException(e);
            }
        }) { IsBackground = true };
        thread.Start();

        Services = await _started.Task.WaitAsync(WaitTimeout);
        var deadline = DateTime.UtcNow + WaitTimeout;
        uint? port;
        // The service's port is known only once its port file can be read. The file is polled
        // every 50 ms, with a fresh WaitTimeout counted from startup.
        while ((port = NotificationPortFile.TryReadPort()) is null)
        {
            Assert.True(DateTime.UtcNow < deadline, "The service wrote no port file.");
            await Task.Delay(50);
        }
        Port = port.Value;
    }

    public async Task DisposeAsync()
    {
        // Shutdown has to run on the UI thread. It ends RunAvaloniaApp, which completes _exited.
        await Dispatcher.UIThread.InvokeAsync(() => ((IClassicDesktopStyleApplicationLifetime)Application.Current!.ApplicationLifetime!).Shutdown());
        await _exited.Task.WaitAsync(WaitTimeout);
        await Backend.DisposeAsync();
        // The folder is deleted last, after the service and the back end have stopped.
        Directory.Delete(_dataHome, true);
    }

    /// <summary>
    /// A product connected to the service and registered, listening for its events.
    /// </summary>
    public async Task<ProductClient> ConnectProductAsync()
    {
        // Each call makes a new client to the service's loopback port.
        var product = new ProductClient(new Uri($"http://127.0.0.1:{Port}"), new LogSourceProvider().Create("Product"));
        // Listening is started but not awaited; events arrive through the client's event handlers.
        _ = product.ListenForEventsAsync();
        await product.SendProductStartedEventAsync(Server.Tests.BackendFixture.ClientInfo);
        return product;
    }

    /// <summary>
    /// Publishes an "updates" notification with dismiss and snooze allowed, and returns what the
    /// back end log's Publish returns. The defaults are an important banner expiring in 60 minutes.
    /// </summary>
    public string Publish(string id, string severity = "important", string display = "banner", double expiresInMinutes = 60, string? actionUrl = null)
    {
        var notification = new PublishNotificationType
        {
            ExternalId = id,
            Topic = "updates",
            Severity = severity,
            Title = $"Title {id}",
            Body = $"Body {id}",
            ExpiresAt = DateTimeOffset.UtcNow.AddMinutes(expiresInMinutes).ToString(NotificationLog.DateFormat, System.Globalization.CultureInfo.InvariantCulture),
            Presentation = new Presentation { Display = display, DismissAllowed = true, SnoozeAllowed = true }
        };
        // Only an actionUrl adds an action, with id "open".
        if (actionUrl is not null)
            notification.Actions.Add(new NotificationsBackend.Grpc.Action { Id = "open", Label = "Open", Kind = "button", Type = "open_url", Url = actionUrl });
        return Backend.Log.Publish(new PublishNotificationRequest { Notification = notification });
    }

    /// <summary>
    /// Runs func on Avalonia's UI thread and exposes the result as a Task.
    /// </summary>
    public static Task<T> OnUiThread<T>(Func<T> func) => Dispatcher.UIThread.InvokeAsync(func).GetTask();

    public static Task<Window[]> GetWindowsAsync()
        => OnUiThread(() => ((IClassicDesktopStyleApplicationLifetime)Application.Current!.ApplicationLifetime!).Windows.ToArray());

    /// <summary>
    /// Waits until the condition holds, checking on the UI thread.
    /// </summary>
    public static async Task<T> WaitForAsync<T>(Func<T?> probe) where T : class
    {
        // probe runs on the UI thread and returns null until its condition holds. The first
        // non-null value is returned; otherwise it is retried every 50 ms until WaitTimeout fails
        // the test.
        var deadline = DateTime.UtcNow + WaitTimeout;
        while (true)
        {
            if (await OnUiThread(probe) is { } value)
                return value;
            Assert.True(DateTime.UtcNow < deadline, "Timed out waiting.");
            await Task.Delay(50);
        }
    }
}

/// <summary>
/// The name matches the Collection attribute on the test classes that share the fixture.
/// </summary>
[CollectionDefinition(nameof(ServiceFixture))]
public sealed class ServiceCollection : ICollectionFixture<ServiceFixture>;
