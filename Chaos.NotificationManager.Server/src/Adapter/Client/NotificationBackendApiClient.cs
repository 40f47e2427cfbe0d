/*
 * Reports user interactions with notifications to the backend over gRPC and turns the backend's
 * poll responses into a never-ending stream of local notification, tombstone and cursor events.
 * Both calls send the same client description: device, product, licensing mode, OS and host.
 * Reporting catches every exception and reports failure as a false result. Polling reuses one
 * request and moves its cursor forward after each batch. It waits between polls for as long as the
 * server asks, or for a fixed delay after an RPC failure, until cancellation.
 */
using Autofac.Features.AttributeFilters;
using Chaos.Diagnostics;
using Chaos.NotificationManager.Adapter.Grpc;
using static Chaos.NotificationManager.Adapter.Grpc.Notifications;
using Chaos.NotificationManager.Shared.Extensions;
using Chaos.Serialization;
using Chaos.WebServices;
using Chaos.WebServices.Endpoints;
using Chaos.WebServices.Extensions;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using System.Collections.Frozen;
using System.Globalization;
using System.Runtime.CompilerServices;
using Action = Chaos.NotificationManager.Adapter.Grpc.Action;

namespace Chaos.NotificationManager.Adapter.Client;

public class NotificationBackendApiClient : INotificationBackendApiClient
{
    private readonly ILogSource _logger;
    private readonly NotificationsClient _client;

    public NotificationBackendApiClient(ILogSource logger,
                                        [KeyFilter(Authorization.NotificationManagerUserProvider)]IHttpProvider provider,
                                        IEndpoint endpoint)
    {
        _logger = logger;
        // The channel sends every call through the message handler of the keyed HTTP provider.
        // With DisposeHttpClient set, disposing the channel also disposes the HttpClient it builds
        // from that handler.
        _client = new NotificationsClient(GrpcChannel.ForAddress(endpoint.Uri, new GrpcChannelOptions
        {
            HttpHandler = provider.AsHttpMessageHandler(),
            DisposeHttpClient = true
        }));
    }

    public async Task<bool> TryReportInteractionEventsAsync(Dto.ClientInfo clientInfo,
                                                            IReadOnlyCollection<InteractionEvent> events,
                                                            CancellationToken cancellationToken = default)
    {
        // Every exception, including cancellation, is caught, logged as a warning and turned into
        // false. Callers decide on retries from the return value alone.
        try
        {
            var request = new ReportEventsRequest
            {
                DeviceId = clientInfo.DeviceId,
                Product = clientInfo.ProductName.ToGrpcString(),
                ProductVersion = clientInfo.ProductVersion,
                LicensingMode = clientInfo.LicensingMode.ToGrpcString(),
                Os = clientInfo.OperatingSystem.ToGrpcString(),
                OsVersion = clientInfo.OperatingSystemVersion,
                HostName = clientInfo.HostName.ToGrpcString(),
                HostVersion = clientInfo.HostVersion,
                Hardware = new Value()
            };
            // Each event is converted once while AddRange enumerates the Select, and the request
            // is sent only after all events are in it.
            request.Events.AddRange(events.Select(interactionEvent =>
            {
                var info = new Grpc.InteractionEvent
                {
                    Type = interactionEvent.Type.ToGrpcString(),
                    NotificationId = interactionEvent.NotificationId,
                    Timestamp = interactionEvent.Timestamp.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK"),
                };
                // Protobuf string setters throw on null, so these optional fields are assigned
                // only when present and otherwise stay unset.
                if (interactionEvent.ReportingToken is not null)
                    info.ReportingToken = interactionEvent.ReportingToken;
                if (interactionEvent.ActionId is not null)
                    info.ActionId = interactionEvent.ActionId;
                if (interactionEvent.SnoozedUntil is not null)
                    info.SnoozedUntil = interactionEvent.SnoozedUntil.Value.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK");
                return info;
            }));
            await _client.ReportEventsAsync(request, cancellationToken: cancellationToken).ConfigureAwait(false);
            return true;
        }
        catch (Exception e)
        {
            _logger.Warning(e, "Failed to report events to the backend");
            return false;
        }
    }

    /// <summary>
    /// Fixed wait before polling again after an RPC failure, since a failed call gives no
    /// server-chosen interval.
    /// </summary>
    private static readonly TimeSpan PollRetryDelay = TimeSpan.FromSeconds(20);

    public async IAsyncEnumerable<Dto.INotificationEvent> GetEventsAsync(Dto.ClientInfo clientInfo,
                                                                         string? cursor,
                                                                         int batchSize = 50,
                                                                         [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // One request object serves the whole stream, and only its Cursor changes between polls. A
        // null cursor is sent as an empty string because protobuf strings cannot be null.
        var request = new PollRequest
        {
            Cursor = cursor ?? string.Empty,
            Limit = batchSize,
            DeviceId = clientInfo.DeviceId,
            Product = clientInfo.ProductName.ToGrpcString(),
            ProductVersion = clientInfo.ProductVersion,
            LicensingMode = clientInfo.LicensingMode.ToGrpcString(),
            Os = clientInfo.OperatingSystem.ToGrpcString(),
            OsVersion = clientInfo.OperatingSystemVersion,
            HostName = clientInfo.HostName.ToGrpcString(),
            HostVersion = clientInfo.HostVersion,
            Hardware = new Value()
        };

        // Only the first failure in a run of consecutive failures is logged. A successful poll
        // clears the flag, so the next outage logs again.
        var suppressWarning = false;
        while (!cancellationToken.IsCancellationRequested)
        {
            PollResponse? pollResponse;
            Task delayTask;
            try
            {
                pollResponse = await _client.PollAsync(request, cancellationToken: cancellationToken);
                // The delay starts before any event is yielded, so time the consumer spends on the
                // batch counts toward it. With PollAfterSeconds of 30 and 10 seconds of
                // processing, the next poll starts about 30 seconds after the response, not 40.
                delayTask = Task.Delay(TimeSpan.FromSeconds(pollResponse.PollAfterSeconds), cancellationToken);
                suppressWarning = false;
            }
            catch (RpcException e)
            {
                if (!suppressWarning)
                    _logger.Warning(e, "Failed to poll for notifications");
                pollResponse = null;
                delayTask = Task.Delay(PollRetryDelay, cancellationToken);
                suppressWarning = true;
            }

            if (pollResponse is not null)
            {
                foreach (var eventWrapper in pollResponse.Events)
                {
                    switch (eventWrapper.PayloadCase)
                    {
                        case NotificationEvent.PayloadOneofCase.Notification:
                            yield return Map(eventWrapper.Notification);
                            break;
                        case NotificationEvent.PayloadOneofCase.Tombstone:
                            yield return Map(eventWrapper.Tombstone);
                            break;
                        case NotificationEvent.PayloadOneofCase.None:
                        default:
                            // An event with no payload or an unknown payload ends the enumeration.
                            // Events already yielded from this batch stay delivered, but the
                            // cursor is not advanced.
                            throw new ArgumentOutOfRangeException();
                    }
                }

                // The cursor event follows every event of its batch, even an empty batch. A
                // consumer that stores NextCursor only on this event therefore never skips
                // unprocessed events.
                yield return new Dto.CursorChangedEvent { NextCursor = pollResponse.NextCursor };
                request.Cursor = pollResponse.NextCursor;
            }

            await delayTask;
        }
    }

    /// <summary>
    /// ParseExact accepts a string matching either pattern, with or without milliseconds.
    /// </summary>
    private static readonly string[] SupportedDateTimeParseFormats =
    [
        "yyyy-MM-dd'T'HH:mm:ss.fffK",
        "yyyy-MM-dd'T'HH:mm:ssK",
    ];

    private static Dto.INotificationEvent Map(Notification notification)
    {
        var title = new Dictionary<string, string>();
        var body = new Dictionary<string, string>();
        var localizedActions = new Dictionary<string, Dictionary<string, string>>();
        // Per-locale content is folded into dictionaries keyed by locale. Action labels are
        // grouped first by action id and then by locale, so each action can later collect its
        // translations.
        foreach (var (locale, content) in notification.Localized)
        {
            title[locale] = content.Title;
            body[locale] = content.Body;
            foreach (var action in content.Actions)
                localizedActions.GetOrCreate(action.Id)[locale] = action.Label;
        }

        return new Dto.NotificationEvent
        {
            Id = notification.Id,
            Topic = notification.Topic,
            Severity = ParsedString<Dto.NotificationSeverity>.Parse(GrpcEnumExtensions.TryParseGrpcString, notification.Severity, Dto.NotificationSeverity.Informational),
            Icon = notification.Icon,
            Title = new Dto.LocalizedString(notification.Title, title),
            Body = new Dto.LocalizedString(notification.Body, body),
            CreatedAt = DateTimeOffset.ParseExact(notification.CreatedAt, SupportedDateTimeParseFormats, CultureInfo.InvariantCulture),
            ExpiresAt = DateTimeOffset.ParseExact(notification.ExpiresAt, SupportedDateTimeParseFormats, CultureInfo.InvariantCulture),
            ReportingToken = notification.ReportingToken,
            Actions = notification.Actions.Select(a => Map(a, localizedActions)).ToArray(),
            Presentation = Map(notification.Presentation)
        };
    }

    private static Dto.INotificationEvent Map(Tombstone tombstone)
    {
        return new Dto.TombstoneEvent
        {
            Id = tombstone.Id,
            TargetId = tombstone.TargetId,
            Reason = tombstone.Reason
        };
    }

    private static Dto.NotificationAction Map(Action action, Dictionary<string, Dictionary<string, string>> localizedActions)
    {
        // An action whose id appears in no localized content gets an empty label dictionary,
        // leaving only the base label.
        IReadOnlyDictionary<string, string>? localizedLabels = localizedActions.GetValueOrDefault(action.Id);
        return new Dto.NotificationAction
        {
            Id = action.Id,
            Label = new Dto.LocalizedString(action.Label, localizedLabels ?? FrozenDictionary<string, string>.Empty),
            Kind = ParsedString<Dto.NotificationActionKind>.Parse(GrpcEnumExtensions.TryParseGrpcString, action.Kind, Dto.NotificationActionKind.Button),
            Type = ParsedString<Dto.NotificationActionType>.Parse(GrpcEnumExtensions.TryParseGrpcString, action.Type, Dto.NotificationActionType.OpenUrl),
            Url = Uri.TryCreate(action.Url, UriKind.Absolute, out var url) ? url : null,
            IsPrimary = action.IsPrimary
        };
    }

    private static Dto.NotificationPresentation Map(Presentation? presentation)
    {
        // An unset protobuf message field is null, and that case maps to the default value of
        // NotificationPresentation.
        if (presentation is null)
            return default;
        return new Dto.NotificationPresentation
        {
            Display = ParsedString<Dto.NotificationPresentationHint>.Parse(GrpcEnumExtensions.TryParseGrpcString, presentation.Display, Dto.NotificationPresentationHint.Passive),
            SnoozeAllowed = presentation.SnoozeAllowed,
            DismissAllowed = presentation.DismissAllowed
        };
    }
}
