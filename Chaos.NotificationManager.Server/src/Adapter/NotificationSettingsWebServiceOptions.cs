/*
 * Keeps the settings-page address for each environment in one static value; an IEnvironments
 * extension hands that value to CreateEndpoint and returns the resulting IEndpoint.
 */
using Chaos.WebServices.Endpoints;

namespace Chaos.NotificationManager.Adapter;

public static class NotificationSettingsWebServiceOptions
{
    public static EnvironmentDependant<string> Endpoint { get; } =
        new()
        {
            Production = "https://my.vendor.example/account/notifications", Staging = "https://dev.my.vendor.example/account/notifications"
        };

    public static IEndpoint UseNotificationSettingsEndpoint(this IEnvironments environments) =>
        environments.CreateEndpoint(Endpoint);
}
