/*
 * A NotificationProvider over a LocalNotificationStorage file in a temporary folder, with a clock
 * and a check timer the test moves by hand.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using Chaos.Diagnostics;
using Chaos.FileSystem;
using Chaos.Utils;

namespace Chaos.NotificationManager.Core.Tests;

/// <summary>
/// Acts as the clock and the timer factory for every provider it creates, so all of them read the
/// same UtcNow, and each new timer's callback replaces the one captured before it.
/// </summary>
public sealed class ProviderFixture : IDateTimeProvider, ITimerFactory, IDisposable
{
    /// <summary>
    /// A fresh folder is made for each fixture with the file inside it; Dispose deletes the whole
    /// folder.
    /// </summary>
    private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "notifications.json");
    /// <summary>
    /// Holds the callback from the most recent Create call; Advance needs a provider to have
    /// created its timer first.
    /// </summary>
    private TimerCallback? _timerCallback;

    public ProviderFixture() => Provider = CreateProvider();

    /// <summary>
    /// Starts at a fixed time and moves only through Advance; Notification stamps CreatedAt and
    /// ExpiresAt from it.
    /// </summary>
    public DateTime UtcNow { get; private set; } = new(2026, 1, 1, 12, 0, 0, DateTimeKind.Utc);
    public NotificationProvider Provider { get; }
    public Product Product { get; } = new("Eltador", CultureInfo.InvariantCulture);

    /// <summary>
    /// Each call builds a new provider over the same file, which lets a test read back what an
    /// earlier provider saved.
    /// </summary>
    public NotificationProvider CreateProvider()
    {
        var logger = new LogSourceProvider().Create("Test");
        return new NotificationProvider(new LocalNotificationStorage(new NativeFileSystemProvider(), logger, _path), logger, this, this);
    }

    /// <summary>
    /// Expiry is relative to the fixture's clock; for example, expiresIn of 59 seconds gives
    /// ExpiresAt = UtcNow + 59 s.
    /// </summary>
    public Notification Notification(string id, TimeSpan expiresIn, string title = "Title") => new()
    {
        ID = id,
        Title = new DisplayString(title, new Dictionary<string, string>()),
        Body = new DisplayString("Body", new Dictionary<string, string>()),
        CreatedAt = UtcNow,
        ExpiresAt = UtcNow + expiresIn,
        Presentation = new NotificationPresentation { Display = NotificationDisplay.Toast }
    };

    /// <summary>
    /// Feeds the updates as one product's stream and waits until the provider saved each.
    /// </summary>
    public async Task ApplyAsync(params NotificationsUpdate[] updates)
    {
        var saved = 0;
        var done = new TaskCompletionSource();
        EventHandler<NotificationsChangedEventArgs> handler = (_, _) => { if (++saved == updates.Length) done.TrySetResult(); };
        // The handler is attached before the stream is added, so no save can be missed.
        Provider.NotificationsSaved += handler;
        Provider.AddEventStream(Stream(updates));
        // Throws TimeoutException after 10 seconds if not every update has been saved.
        await done.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Provider.NotificationsSaved -= handler;
    }

    public NotificationsUpdate Update(string cursor, Notification[] notifications, params string[] tombstones)
        => new() { Cursor = cursor, Notifications = notifications, Tombstones = tombstones, Product = Product };

    public void Advance(TimeSpan time)
    {
        UtcNow += time;
        // The clock moves first and the captured callback fires after, with null state, so the
        // provider's check sees the new time.
        _timerCallback!(null);
    }

    public ITimer Create(TimerCallback callback, object? state, TimeSpan dueTime, TimeSpan period)
    {
        _timerCallback = callback;
        // Returns a real timer that never fires, so the provider's checks run only when Advance
        // calls the captured callback.
        return TimeProvider.System.CreateTimer(_ => { }, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
    }

    private static async IAsyncEnumerable<NotificationsUpdate> Stream(NotificationsUpdate[] updates, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        foreach (var update in updates)
        {
            // Yields before each update, so the stream produces its items asynchronously instead
            // of completing inline.
            await Task.Yield();
            yield return update;
        }
    }

    public void Dispose()
    {
        Provider.Dispose();
        // The provider is disposed before its folder and file are deleted.
        Directory.Delete(Path.GetDirectoryName(_path)!, true);
    }
}
