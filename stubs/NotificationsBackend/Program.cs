/*
 * Stand-in for the notifications back end, run by hand:
 *   serve [--port N] [--poll-after SECONDS]       serves until Ctrl+C, prints its address and each
 *                                                 interaction reported to it
 *   publish --url URL --title T --body B [--id ID] [--severity informational|important|critical]
 *           [--display passive|normal|banner|attention] [--expires-in-minutes M] [--action-url URL]
 *   tombstone --url URL --id ID [--reason R]      an unknown id: prints the server's message, exits 1
 */
using System.Globalization;
using Grpc.Core;
using Grpc.Net.Client;
using NotificationsBackend;
using NotificationsBackend.Grpc;

var options = new Dictionary<string, string>();
for (var i = 1; i + 1 < args.Length; i += 2)
    options[args[i].TrimStart('-')] = args[i + 1];
string? Option(string name) => options.GetValueOrDefault(name);

switch (args.FirstOrDefault())
{
    case "serve":
    {
        var log = new NotificationLog { PollAfterSeconds = int.Parse(Option("poll-after") ?? "30", CultureInfo.InvariantCulture) };
        log.Reported += report =>
        {
            foreach (var e in report.Events)
                Console.WriteLine($"Reported by {report.Product} on {report.DeviceId}: {e.Type} {e.NotificationId}"
                                  + (e.HasActionId ? $" action {e.ActionId}" : "") + (e.HasSnoozedUntil ? $" snoozed until {e.SnoozedUntil}" : ""));
        };
        await using var server = new NotificationsBackendServer(log, int.Parse(Option("port") ?? "0", CultureInfo.InvariantCulture));
        await server.StartAsync();
        Console.WriteLine($"Notifications back-end stand-in listening on {server.Address}");
        await server.WaitForShutdownAsync();
        return 0;
    }
    case "publish" when Option("url") is { } url:
    {
        using var channel = GrpcChannel.ForAddress(url);
        var notification = new PublishNotificationType
        {
            Title = Option("title") ?? "",
            Body = Option("body") ?? "",
            Topic = Option("topic") ?? "news",
            Severity = Option("severity") ?? "informational",
            ExpiresAt = DateTimeOffset.UtcNow.AddMinutes(double.Parse(Option("expires-in-minutes") ?? "1440", CultureInfo.InvariantCulture))
                                      .ToString(NotificationLog.DateFormat, CultureInfo.InvariantCulture),
            Presentation = new Presentation { Display = Option("display") ?? "banner", DismissAllowed = true, SnoozeAllowed = true }
        };
        if (Option("id") is { } id)
            notification.ExternalId = id;
        if (Option("action-url") is { } actionUrl)
            notification.Actions.Add(new NotificationsBackend.Grpc.Action { Id = "open", Label = "Open", Kind = "button", Type = "open_url", Url = actionUrl, IsPrimary = true });

        await new Notifications.NotificationsClient(channel).PublishNotificationAsync(new PublishNotificationRequest { Notification = notification });
        return 0;
    }
    case "tombstone" when Option("url") is { } url && Option("id") is { } id:
    {
        using var channel = GrpcChannel.ForAddress(url);
        var request = new PublishTombstoneRequest { ExternalId = id };
        if (Option("reason") is { } reason)
            request.Reason = reason;
        try
        {
            await new Notifications.NotificationsClient(channel).PublishTombstoneAsync(request);
        }
        catch (RpcException e)
        {
            Console.Error.WriteLine(e.Status.Detail);
            return 1;
        }
        return 0;
    }
    default:
        Console.Error.WriteLine("usage: serve [--port N] [--poll-after S] | publish --url URL --title T --body B [...] | tombstone --url URL --id ID");
        return 1;
}
