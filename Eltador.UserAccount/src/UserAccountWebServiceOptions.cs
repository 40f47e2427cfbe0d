/*
 * Shared settings for the user account web service: JSON enum handling and per-environment base
 * URLs, which UseUserAccountEndpoint turns into an endpoint.
 */
using Eltador.Endpoints;
using Eltador.WebServices;

using Newtonsoft.Json.Converters;

namespace Eltador.UserAccount;

public static class UserAccountWebServiceOptions
{
    /// <summary>
    /// StringEnumConverter makes enums such as UserAuthenticationResult serialize as names like
    /// Success rather than numbers.
    /// </summary>
    public static ApiClientOptions ApiClientOptions { get; } = new()
    {
        SerializerSettings =
        {
            Converters = { new StringEnumConverter() }
        }
    };

    public static EndpointDependant<string> Endpoint { get; } = new()
    {
        Production = "https://api2.vendor.example/useraccount/",
        Sandbox = "https://api2-sbx.vendor.example/useraccount/",
        Local = "https://localhost:44451/",
    };

    public static IWebServiceEndpoint UseUserAccountEndpoint(this IWebServiceEndpoints endpoints)
        => endpoints.CreateEndpoint(Endpoint);
}
