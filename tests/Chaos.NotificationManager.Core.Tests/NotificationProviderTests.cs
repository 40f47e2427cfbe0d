/*
 * Tests NotificationProvider through ProviderFixture, which feeds update streams, moves a
 * hand-driven clock and fires the check timer. The tests cover what enumerators are handed, and
 * what is saved with the product's cursor and read back by a new provider over the same file. They
 * also cover how tombstones, changed content, expiry and snoozes alter a notification, and how
 * reported interactions build up. ApplyAsync returns only once each update has been saved, so the
 * assertions that follow see the saved state.
 */
using Chaos.NotificationManager.Adapter.Dto;

namespace Chaos.NotificationManager.Core.Tests;

public class NotificationProviderTests
{
    [Fact]
    public async Task ProductUpdateIsKeptSavedWithItsCursorAndHandedToEnumerators()
    {
        using var fixture = new ProviderFixture();
        await using var enumerator = fixture.Provider.GetNotificationEnumerator(CancellationToken.None);
        // The first MoveNextAsync completes with an empty batch before any update has arrived.
        Assert.True(await enumerator.MoveNextAsync());
        Assert.Empty(enumerator.Current);

        await fixture.ApplyAsync(fixture.Update("c1", [fixture.Notification("a", TimeSpan.FromHours(1))]));

        // The next batch holds just the update's one notification.
        Assert.True(await enumerator.MoveNextAsync());
        Assert.Equal("a", Assert.Single(enumerator.Current).ID);
        Assert.Equal("c1", fixture.Provider.GetCursor(fixture.Product));
        // A newly received notification starts out unread.
        Assert.True(Notification.IsUnread(fixture.Provider.GetNotification("a")!));

        // A second provider over the same file must load the cursor and the notification's title
        // from disk.
        using var reloaded = fixture.CreateProvider();
        Assert.Equal("c1", reloaded.GetCursor(fixture.Product));
        Assert.Equal("Title", reloaded.GetNotification("a")!.Title.Default);
    }

    [Fact]
    public async Task LessThanAMinuteToExpiryIsNotHandedOutAndExpiryRemoves()
    {
        using var fixture = new ProviderFixture();
        await using var enumerator = fixture.Provider.GetNotificationEnumerator(CancellationToken.None);
        await enumerator.MoveNextAsync();

        // 59 seconds to expiry is under one minute, so "soon" is stored but left out of the batch,
        // while "later", with two minutes left, is handed out.
        var soon = fixture.Notification("soon", TimeSpan.FromSeconds(59));
        await fixture.ApplyAsync(fixture.Update("c1", [fixture.Notification("later", TimeSpan.FromMinutes(2)), soon]));
        Assert.True(await enumerator.MoveNextAsync());
        Assert.Equal("later", Assert.Single(enumerator.Current).ID);
        // Both notifications are kept in the current set, even though only one was handed out.
        Assert.Equal(2, fixture.Provider.GetCurrentNotifications().Count);

        var removed = false;
        soon.Removed += (_, _) => removed = true;
        // Moving the clock one minute passes the 59-second expiry of "soon" but not the two
        // minutes of "later", so the timer check removes only "soon" and raises its Removed event.
        fixture.Advance(TimeSpan.FromMinutes(1));
        Assert.True(removed);
        Assert.Null(fixture.Provider.GetNotification("soon"));
        Assert.NotNull(fixture.Provider.GetNotification("later"));
    }

    [Fact]
    public async Task TombstoneRemovesTheNotification()
    {
        using var fixture = new ProviderFixture();
        var notification = fixture.Notification("a", TimeSpan.FromHours(1));
        var removed = false;
        notification.Removed += (_, _) => removed = true;

        // Both updates go through one stream in order; the second has no notifications and carries
        // "a" as a tombstone.
        await fixture.ApplyAsync(fixture.Update("c1", [notification]), fixture.Update("c2", [], "a"));

        Assert.True(removed);
        Assert.Null(fixture.Provider.GetNotification("a"));
        Assert.Empty(fixture.Provider.GetCurrentNotifications());
        // The saved cursor follows the last update applied, c2.
        Assert.Equal("c2", fixture.Provider.GetCursor(fixture.Product));
    }

    [Fact]
    public async Task ChangedNotificationTakesNewContentAndKeepsLocalState()
    {
        using var fixture = new ProviderFixture();
        await fixture.ApplyAsync(fixture.Update("c1", [fixture.Notification("a", TimeSpan.FromHours(1))]));
        var known = fixture.Provider.GetNotification("a")!;
        // This local state is set before the second update and must survive it.
        known.LocalState = LocalState.Read;

        await fixture.ApplyAsync(fixture.Update("c2", [fixture.Notification("a", TimeSpan.FromHours(1), "New title")]));

        // The provider keeps the instance it already holds and gives it the new content, rather
        // than swapping in the incoming object.
        Assert.Same(known, fixture.Provider.GetNotification("a"));
        Assert.Equal(("New title", LocalState.Read), (known.Title.Default, known.LocalState));
    }

    [Fact]
    public async Task SnoozeEndsWhenItsTimeHasCome()
    {
        using var fixture = new ProviderFixture();
        await fixture.ApplyAsync(fixture.Update("c1", [fixture.Notification("a", TimeSpan.FromDays(1))]));
        var notification = fixture.Provider.GetNotification("a")!;
        notification.LocalState = LocalState.Snoozed;
        // The snooze lasts one hour from the fixture's clock.
        notification.SnoozedUntil = new DateTimeOffset(fixture.UtcNow).AddHours(1);
        Notification? completed = null;
        fixture.Provider.NotificationSnoozeComplete += (_, e) => completed = e.Notification;

        // At 59 minutes the snooze has not ended, so nothing is raised; the next minute reaches
        // the end time exactly.
        fixture.Advance(TimeSpan.FromMinutes(59));
        Assert.Null(completed);
        fixture.Advance(TimeSpan.FromMinutes(1));
        Assert.Same(notification, completed);
        // Ending the snooze puts the notification back to Unhandled and clears SnoozedUntil.
        Assert.Equal((LocalState.Unhandled, (DateTimeOffset?)null), (notification.LocalState, notification.SnoozedUntil));
    }

    [Fact]
    public async Task ReportedInteractionsAccumulateAndAreRaised()
    {
        using var fixture = new ProviderFixture();
        await fixture.ApplyAsync(fixture.Update("c1", [fixture.Notification("a", TimeSpan.FromHours(1))]));
        var notification = fixture.Provider.GetNotification("a")!;
        var raised = new List<InteractionKind>();
        fixture.Provider.NotificationInteraction += (_, e) => raised.Add(e.Interaction);

        fixture.Provider.ReportNotificationInteraction(new NotificationInteractionEventArgs(fixture.Product, notification, InteractionKind.SeenByUser));
        // Two flags reported in one call arrive as a single event that carries both.
        fixture.Provider.ReportNotificationInteraction(new NotificationInteractionEventArgs(fixture.Product, notification, InteractionKind.Clicked | InteractionKind.Dismissed));

        Assert.Equal([InteractionKind.SeenByUser, InteractionKind.Clicked | InteractionKind.Dismissed], raised);
        // ReportedInteractions holds the union of every flag reported so far.
        Assert.Equal(InteractionKind.SeenByUser | InteractionKind.Clicked | InteractionKind.Dismissed, notification.ReportedInteractions);
    }
}
