/*
 * Holds the notification backend's HTTPS addresses for production and staging, and adds an
 * extension that lets an environments context build an endpoint from them. A static constructor
 * fills both static members once. It builds JSON options from a source-generated context with
 * converters for the four notification enums, then sets the addresses.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Chaos.NotificationManager.Adapter.Client;
using Chaos.NotificationManager.Adapter.Dto;
using Chaos.Serialization;
using Chaos.WebServices.Endpoints;

namespace Chaos.NotificationManager.Adapter;

/// <summary>
///     Endpoint configuration for connecting to the Notification Manager Server.
/// </summary>
public static partial class NotificationBackendWebServiceOptions
{
    private static readonly JsonSerializerOptions _jsonOptions;

    /// <summary>
    ///     The endpoint URI of the Notification Manager Server, always using HTTPS.
    /// </summary>
    public static EnvironmentDependant<string> Endpoint { get; }

    /// <summary>
    ///     Creates an <see cref="IEndpoint" /> pointing at the Notification Manager Server for this <see cref="IEnvironments" /> context.
    /// </summary>
    public static IEndpoint UseNotificationBackendEndpoint(this IEnvironments environments)
        => environments.CreateEndpoint(Endpoint);

    /// <summary>
    /// The runtime runs this before any static member is first used, so Endpoint is always filled
    /// before UseNotificationBackendEndpoint reads it.
    /// </summary>
    static NotificationBackendWebServiceOptions()
    {
        // Type metadata comes from the source-generated context, which declares only
        // INotificationEvent. Each enum converter pairs the gRPC string parser with a default
        // value for that enum.
        _jsonOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            TypeInfoResolver = NotificationEventJsonSerializerContext.Default,
            Converters =
            {
                new ParsedStringJsonConverter<NotificationSeverity>(
                    GrpcEnumExtensions.TryParseGrpcString,
                    NotificationSeverity.Informational
                ),
                new ParsedStringJsonConverter<NotificationPresentationHint>(
                    GrpcEnumExtensions.TryParseGrpcString,
                    NotificationPresentationHint.Passive
                ),
                new ParsedStringJsonConverter<NotificationActionKind>(
                    GrpcEnumExtensions.TryParseGrpcString,
                    NotificationActionKind.Button
                ),
                new ParsedStringJsonConverter<NotificationActionType>(
                    GrpcEnumExtensions.TryParseGrpcString,
                    NotificationActionType.OpenUrl
                )
            }
        };

        // Endpoint has only a getter, so this is the only place it can be set; both addresses name
        // port 443 explicitly.
        Endpoint = new EnvironmentDependant<string>
        {
            Production = "https://notifications.example:443",
            Staging = "https://dev.notifications.example:443"
        };
    }

    [JsonSerializable(typeof(INotificationEvent))]
    private partial class NotificationEventJsonSerializerContext : JsonSerializerContext;
}
