/*
 * Drives the running notification center from the outside through a connected product client. The
 * back end publishes a notification, and the test either waits for the product's toast event or
 * asks for the inbox. It then finds controls in Avalonia's visual or logical trees, clicks them on
 * the UI thread, and checks the results in three places: the notification provider, the windows
 * still open, and the back end's report log. All tests share one fixture through the collection,
 * so they run one at a time against the same service and data folder. Each test therefore connects
 * its own product and uses its own notification ids. Control lookups go through WaitForAsync
 * because windows and their templates appear some time after the request that creates them.
 */
using System.Threading.Channels;
using Autofac;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Chaos.NotificationManager.Adapter.Dto;
using ErisButton = Chaos.Eris.Avalonia.Button;
using static Chaos.NotificationManager.Tests.ServiceFixture;

namespace Chaos.NotificationManager.Tests;

/// <summary>
/// Ties the class to the shared ServiceFixture, so the service starts once for every test here and
/// xUnit runs them one after another.
/// </summary>
[Collection(nameof(ServiceFixture))]
public class NotificationCenterTests(ServiceFixture fixture)
{
    /// <summary>
    /// Resolved from the container the running service was started with, on each access, so
    /// assertions read the state the service changed.
    /// </summary>
    private INotificationProvider Provider => fixture.Services.Resolve<INotificationProvider>();

    /// <summary>
    /// Menu items and buttons raise different routed click events, so the event is picked by the
    /// control's type. Raising it directly bypasses pointer input, and it must happen on the UI
    /// thread, which is why every caller wraps it in OnUiThread.
    /// </summary>
    private static void Click(Control control) => control.RaiseEvent(new RoutedEventArgs(control is MenuItem ? MenuItem.ClickEvent : Avalonia.Controls.Button.ClickEvent));

    /// <summary>
    /// Asks for a toast window for the notification once the service offers it, and returns the window.
    /// </summary>
    private static async Task<ToastWindow> OpenToastAsync(NotificationManager product, Channel<ToastReceivedEventArgs> toasts, string id, long window = 42)
    {
        // ToastReceived fires for every notification offered since CollectToasts subscribed, so
        // offers for other ids are read and dropped until this id arrives. Each read fails after
        // WaitTimeout.
        ToastReceivedEventArgs toast;
        do toast = await toasts.Reader.ReadAsync().AsTask().WaitAsync(WaitTimeout);
        while (toast.Id != id);

        // Accepts the offer for the given window handle, anchored bottom right with an inset of 8
        // pixels on both axes. The default handle 42 is the value the first test expects back from
        // ToastClosed.
        Assert.True(await toast.RequestToastWindowAsync(window, AnchorPoint.BottomRight, new Point { X = -8, Y = -8 }, Theme.Light).WaitAsync(WaitTimeout));
        // The window appears only after the request succeeds, so it is polled for by the
        // notification's id.
        return await WaitForAsync(() => GetWindows().OfType<ToastWindow>().FirstOrDefault(w => w.ViewModel.Notification.ID == id));
    }

    /// <summary>
    /// Touches Avalonia's window list, so it must run on the UI thread: callers either hand it to
    /// OnUiThread or call it inside a probe, which already runs there.
    /// </summary>
    private static Window[] GetWindows()
        => ((Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)Avalonia.Application.Current!.ApplicationLifetime!).Windows.ToArray();

    /// <summary>
    /// Clicks an entry of the overflow menu of the notification's item in the inbox (the entries:
    /// mark as read, snooze label, one hour, tomorrow, delete), then closes the menu.
    /// </summary>
    private static async Task ClickOverflowMenuAsync(InboxWindow inbox, string id, int entry)
    {
        // The item is the Border whose DataContext is this notification, and its overflow button
        // is the first Button under it that has a flyout. Both are polled because the inbox list
        // fills in asynchronously.
        var overflow = await WaitForAsync(() => inbox.GetVisualDescendants().OfType<Border>().FirstOrDefault(b => b.DataContext is Notification n && n.ID == id)
            ?.GetVisualDescendants().OfType<Avalonia.Controls.Button>().FirstOrDefault(b => b.Flyout is not null));
        // ShowAt returns nothing, so the lambda returns 0 to fit OnUiThread's Func<T>.
        await OnUiThread(() => { overflow.Flyout!.ShowAt(overflow); return 0; });
        // The menu items are accepted only once the first one is bound to this notification, so
        // the click never lands on a menu still bound to another item.
        var items = await WaitForAsync(() => ((MenuFlyout)overflow.Flyout!).Items.OfType<MenuItem>().ToArray() is var all && all[0].DataContext is Notification n && n.ID == id ? all : null);
        await OnUiThread(() =>
        {
            // entry indexes the menu in the order listed above: for example, 0 marks the item as
            // read and 4 deletes it.
            Click(items[entry]);
            // Hiding the flyout after the click keeps the menu from staying open into the next
            // step of the test.
            overflow.Flyout!.Hide();
            return 0;
        });
    }

    /// <summary>
    /// Closes the window when the test ends, so that a failed test leaves no inbox holding back
    /// the toasts of the next.
    /// </summary>
    private sealed class CloseOnDispose(Window window) : IDisposable
    {
        /// <summary>
        /// Dispose cannot be awaited, so it blocks on the UI thread call. This relies on being
        /// disposed from the test's own thread, never from the UI thread.
        /// </summary>
        public void Dispose() => OnUiThread(() => { window.Close(); return 0; }).Wait();
    }

    /// <summary>
    /// Buffers every ToastReceived event from subscription onwards, so a toast offered before the
    /// test starts reading is not lost.
    /// </summary>
    private static Channel<ToastReceivedEventArgs> CollectToasts(NotificationManager product)
    {
        // An unbounded channel makes TryWrite in the handler succeed without waiting, whatever the
        // reader is doing.
        var toasts = Channel.CreateUnbounded<ToastReceivedEventArgs>();
        product.ToastReceived += (_, e) => toasts.Writer.TryWrite(e);
        return toasts;
    }

    /// <summary>
    /// Invokes the action on a toast that has one and dismisses a toast that has none, then checks
    /// the local state and the events that reach the back end.
    /// </summary>
    [Fact]
    public async Task PublishedNotificationOpensAToastWhoseActionAndDismissalReachTheBackend()
    {
        // Not declared with await using, because the test stops and disposes the product itself at
        // the end.
        var product = await fixture.ConnectProductAsync();
        var toasts = CollectToasts(product);
        var closed = Channel.CreateUnbounded<long>();
        // Each toast close reports the handle its toast was requested for, so both closes below
        // must yield 42.
        product.ToastClosed += (_, e) => closed.Writer.TryWrite(e.TargetWindowHandle);

        fixture.Publish("t1", actionUrl: "chaos://open");
        var toast = await OpenToastAsync(product, toasts, "t1");
        // Both texts are read in one UI thread call and compared as a tuple.
        Assert.Equal(("Title t1", "Body t1"), await OnUiThread(() => (toast.Title, toast.FindControl<TextBlock>("BodyText")!.Text)));

        var action = await WaitForAsync(() => toast.GetLogicalDescendants().OfType<NotificationActionButton>().FirstOrDefault());
        await OnUiThread(() => { Click(action); return 0; });
        Assert.Equal(42, await closed.Reader.ReadAsync().AsTask().WaitAsync(WaitTimeout));
        // By the time the close is reported, the provider must already hold the Actioned state.
        Assert.Equal(LocalState.Actioned, Provider.GetNotification("t1")!.LocalState);

        fixture.Publish("t2");
        toast = await OpenToastAsync(product, toasts, "t2");
        // The dismiss control is recognised as the toast's Eris button with the Ghost role.
        var dismiss = await WaitForAsync(() => toast.GetLogicalDescendants().OfType<ErisButton>().FirstOrDefault(b => b.Role == Eris.Avalonia.ButtonRole.Ghost));
        await OnUiThread(() => { Click(dismiss); return 0; });
        Assert.Equal(42, await closed.Reader.ReadAsync().AsTask().WaitAsync(WaitTimeout));

        // The product's interactions reach the back end when its session ends.
        await product.SendProductStoppedEventAsync();
        await product.DisposeAsync();
        // Reports from all uploads are flattened into one event list and polled until at least
        // four events have arrived.
        var reports = await WaitForAsync(() => fixture.Backend.Log.Reports.SelectMany(r => r.Events).ToArray() is { Length: >= 4 } events ? events : null);
        // "open" is the action id that the fixture's Publish gives a notification published with
        // an actionUrl.
        Assert.Contains(reports, e => (e.NotificationId, e.Type, e.ActionId) == ("t1", "action_invoked", "open"));
        Assert.Contains(reports, e => (e.NotificationId, e.Type) == ("t2", "dismissed"));
        Assert.Contains(reports, e => (e.NotificationId, e.Type) == ("t2", "seen"));
    }

    [Fact]
    public async Task InboxOpensOnRequestListsTheNotificationAndMarksItRead()
    {
        await using var product = await fixture.ConnectProductAsync();
        var closed = new TaskCompletionSource();
        product.MainWindowClosed += (_, _) => closed.TrySetResult();
        // Published with display "normal" instead of the fixture's default "banner", and picked up
        // through the inbox instead of a toast.
        fixture.Publish("i1", display: "normal");
        // Waits until the service stores the notification, so the inbox lists it as soon as it
        // opens.
        await WaitForAsync(() => Provider.GetNotification("i1"));

        // Requests the inbox for window handle 7 with a 1280 by 800 placement rectangle; the
        // reply's WindowOpened must be true.
        Assert.True((await product.RequestMainWindowAsync(7, new PlacementRect { Right = 1280, Bottom = 800 }, Theme.Dark).WaitAsync(WaitTimeout)).WindowOpened);
        var inbox = await WaitForAsync(() => GetWindows().OfType<InboxWindow>().FirstOrDefault());
        using var closeInbox = new CloseOnDispose(inbox);
        // The title text block shows that the item has been rendered, not just added to the view
        // model.
        await WaitForAsync(() => inbox.GetVisualDescendants().OfType<TextBlock>().FirstOrDefault(t => t.Text == "Title i1"));
        Assert.True(await OnUiThread(() => inbox.ViewModel.UnreadNotifications.Any(n => n.ID == "i1")));

        // Entry 0 of the overflow menu is mark as read.
        await ClickOverflowMenuAsync(inbox, "i1", 0);
        Assert.Equal(LocalState.Read, Provider.GetNotification("i1")!.LocalState);
        Assert.False(await OnUiThread(() => inbox.ViewModel.UnreadNotifications.Any(n => n.ID == "i1")));

        // Closing the inbox must come back to the product as MainWindowClosed.
        await OnUiThread(() => { inbox.Close(); return 0; });
        await closed.Task.WaitAsync(WaitTimeout);
    }

    [Fact]
    public async Task InboxClosesWhenItLosesTheFocus()
    {
        await using var product = await fixture.ConnectProductAsync();
        var closed = new TaskCompletionSource();
        product.MainWindowClosed += (_, _) => closed.TrySetResult();
        Assert.True((await product.RequestMainWindowAsync(7, new PlacementRect { Right = 1280, Bottom = 800 }, Theme.Light).WaitAsync(WaitTimeout)).WindowOpened);
        var inbox = await WaitForAsync(() => GetWindows().OfType<InboxWindow>().FirstOrDefault());
        using var closeInbox = new CloseOnDispose(inbox);

        // The headless platform tells the window that another window took the focus, as a desktop
        // platform does (its Deactivated callback is not public).
        await OnUiThread(() => { ((Action)inbox.PlatformImpl!.GetType().GetProperty("Deactivated")!.GetValue(inbox.PlatformImpl)!)(); return 0; });
        // No one calls Close here, so completing this task proves the inbox closed itself after
        // losing the focus.
        await closed.Task.WaitAsync(WaitTimeout);
    }

    [Fact]
    public async Task SnoozingAToastConfirmsItAndHidesTheNotification()
    {
        await using var product = await fixture.ConnectProductAsync();
        var toasts = CollectToasts(product);
        fixture.Publish("s1");
        var toast = await OpenToastAsync(product, toasts, "s1");

        // The first Eris button inside ToastActionItems is taken as the one-hour snooze.
        var snoozeOneHour = await WaitForAsync(() => toast.FindControl<ItemsControl>("ToastActionItems")!.GetLogicalDescendants().OfType<ErisButton>().FirstOrDefault());
        await OnUiThread(() => { Click(snoozeOneHour); return 0; });
        var confirmation = await WaitForAsync(() => GetWindows().OfType<SnoozeConfirmWindow>().FirstOrDefault());
        Assert.StartsWith("Snoozed until ", await OnUiThread(() => confirmation.FindControl<TextBlock>("SnoozeText")!.Text));
        // The toast window must already be gone once the confirmation shows.
        Assert.DoesNotContain(toast, await OnUiThread(GetWindows));

        var notification = Provider.GetNotification("s1")!;
        Assert.Equal(LocalState.Snoozed, notification.LocalState);
        // The one-hour snooze is accepted anywhere from 59 to 61 minutes from now, which allows
        // for the time between the click and this line.
        Assert.InRange(notification.SnoozedUntil!.Value, DateTimeOffset.Now.AddMinutes(59), DateTimeOffset.Now.AddMinutes(61));
        // A fresh inbox view model over the same provider shows how the inbox would list the
        // snoozed notification.
        using var inbox = new ViewModels.InboxViewModel(new Product("test", System.Globalization.CultureInfo.InvariantCulture), Provider);
        Assert.Contains(notification, inbox.SnoozedNotifications);
        Assert.DoesNotContain(notification, inbox.AllNotifications);
        await OnUiThread(() => { confirmation.Close(); return 0; });
    }

    [Fact]
    public async Task DeletingACriticalNotificationAsksFirst()
    {
        await using var product = await fixture.ConnectProductAsync();
        // A critical notification with display "normal", so it is reached through the inbox.
        fixture.Publish("c1", severity: "critical", display: "normal");
        var notification = await WaitForAsync(() => Provider.GetNotification("c1"));
        Assert.True((await product.RequestMainWindowAsync(7, new PlacementRect { Right = 1280, Bottom = 800 }, Theme.Light).WaitAsync(WaitTimeout)).WindowOpened);
        var inbox = await WaitForAsync(() => GetWindows().OfType<InboxWindow>().FirstOrDefault());
        using var closeInbox = new CloseOnDispose(inbox);

        // Entry 4 of the overflow menu is delete.
        await ClickOverflowMenuAsync(inbox, "c1", 4);
        var prompt = await WaitForAsync(() => GetWindows().OfType<DeleteCriticalNotificationPrompt>().FirstOrDefault());
        // While the prompt is open, the notification must not be cancelled yet.
        Assert.NotEqual(LocalState.Cancelled, notification.LocalState);

        await OnUiThread(() => { Click(prompt.FindControl<ErisButton>("DeleteButton")!); return 0; });
        // The state change follows the click asynchronously, so it is polled for.
        await WaitForAsync(() => notification.LocalState == LocalState.Cancelled ? notification : null);
        // Deletion moves the notification into DeletedNotifications and out of AllNotifications.
        Assert.True(await OnUiThread(() => inbox.ViewModel.DeletedNotifications.Contains(notification) && !inbox.ViewModel.AllNotifications.Contains(notification)));
    }

    [Fact]
    public async Task NotificationAboutToExpireIsNotOfferedAsAToast()
    {
        await using var product = await fixture.ConnectProductAsync();
        var toasts = CollectToasts(product);
        // Expires in 30 seconds, against the default of 60 minutes.
        fixture.Publish("e1", expiresInMinutes: 0.5);
        fixture.Publish("e2");

        // e2, published after e1, serves as the marker: every toast read before it must not be e1.
        ToastReceivedEventArgs toast;
        do
        {
            toast = await toasts.Reader.ReadAsync().AsTask().WaitAsync(WaitTimeout);
            Assert.NotEqual("e1", toast.Id);
        }
        while (toast.Id != "e2");
        // The expiring notification is still stored; only its toast is withheld.
        Assert.NotNull(Provider.GetNotification("e1"));
        Assert.DoesNotContain(await OnUiThread(GetWindows), w => w is ToastWindow { ViewModel.Notification.ID: "e1" });
    }

    [Fact]
    public async Task ANotificationForAnInvalidTargetWindowFaultsWithoutLeavingAWindowOpen()
    {
        await using var product = await fixture.ConnectProductAsync();
        fixture.Publish("w1");
        var notification = await WaitForAsync(() => Provider.GetNotification("w1"));

        // Asks for a toast targeting window handle 0. The call must fault with
        // InvalidOperationException within WaitTimeout.
        await Assert.ThrowsAsync<InvalidOperationException>(() => NotificationApp.Current!.DisplayNotificationAsync(
            new Product("p", System.Globalization.CultureInfo.InvariantCulture), notification, Avalonia.Styling.ThemeVariant.Light,
            0, Avalonia.Controls.Primitives.PopupPositioning.PopupAnchor.BottomRight, default(Avalonia.Point)).WaitAsync(WaitTimeout));
        // The failed display must not leave a toast window behind.
        Assert.DoesNotContain(await OnUiThread(GetWindows), w => w is ToastWindow { ViewModel.Notification.ID: "w1" });
    }
}
