/*
 * Reads the back end's event feed through the INotificationBackendApiClient resolved from
 * BackendFixture's container. ReadAsync requests pages of 2 and stops after a given number of
 * events or when BackendFixture.Timeout runs out. Describe turns each event into a short string,
 * so a whole sequence can be compared in one assertion.
 */
using Autofac;
using Chaos.NotificationManager.Adapter.Client;
using Chaos.NotificationManager.Adapter.Dto;

namespace Chaos.NotificationManager.Server.Tests;

public class NotificationBackendApiClientTests
{
    [Fact]
    public async Task PollingPagesByCursorAndGetsOnlyThisProductsEvents()
    {
        await using var fixture = await BackendFixture.StartAsync();
        var client = fixture.Container.Resolve<INotificationBackendApiClient>();
        fixture.Publish("n1");
        fixture.Publish("other", product: "another-product");
        fixture.Publish("n2", severity: "critical");
        fixture.Publish("n3", severity: "no-such-severity");

        // Four items are published, but "other" targets another product, so only three
        // notifications arrive, and with pages of two a cursor event follows n2 and then n3; the
        // expected cursor values 3 and 4 count "other" too.
        var events = await ReadAsync(client, null, 5);
        Assert.Equal(["n1", "n2", "cursor 3", "n3", "cursor 4"], events.Select(Describe));
        var severities = events.OfType<NotificationEvent>().Select(n => (n.Severity.Value, n.Severity.IsParsed));
        // A severity string the client does not know comes back as Informational with IsParsed
        // false.
        Assert.Equal([(NotificationSeverity.Important, true), (NotificationSeverity.Critical, true), (NotificationSeverity.Informational, false)], severities);

        // Reading from cursor 3 resumes at n3.
        Assert.Equal(["n3", "cursor 4"], (await ReadAsync(client, "3", 2)).Select(Describe));
    }

    [Fact]
    public async Task TombstonesFollowTheirNotification()
    {
        await using var fixture = await BackendFixture.StartAsync();
        var client = fixture.Container.Resolve<INotificationBackendApiClient>();
        fixture.Publish("n1");
        // The tombstone is published after n1, so reading from cursor 1 puts it first.
        Assert.True(fixture.Log.PublishTombstone(new NotificationsBackend.Grpc.PublishTombstoneRequest { ExternalId = "n1", Reason = "withdrawn" }));

        var tombstone = Assert.IsType<TombstoneEvent>((await ReadAsync(client, "1", 2))[0]);
        Assert.Equal(("n1", "withdrawn"), (tombstone.TargetId, tombstone.Reason));
    }

    private static async Task<List<INotificationEvent>> ReadAsync(INotificationBackendApiClient client, string? cursor, int count)
    {
        var events = new List<INotificationEvent>();
        using var cts = new CancellationTokenSource(BackendFixture.Timeout);
        await foreach (var e in client.GetEventsAsync(BackendFixture.ClientInfo, cursor, 2, cts.Token))
        {
            events.Add(e);
            if (events.Count == count)
                break;
        }
        return events;
    }

    private static string Describe(INotificationEvent e) => e switch
    {
        NotificationEvent n => n.Id,
        CursorChangedEvent c => $"cursor {c.NextCursor}",
        _ => e.Kind.ToString()
    };
}
