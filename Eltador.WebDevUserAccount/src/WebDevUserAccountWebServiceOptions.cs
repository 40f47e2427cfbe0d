/*
 * Holds shared static settings for the user-account web service: one API client options instance
 * and per-environment base addresses, where the local environment reuses the sandbox address. The
 * extension method hands those addresses to the endpoints collection to create an endpoint.
 */
using Eltador.Endpoints;
using Eltador.WebServices;

namespace Eltador.WebDevUserAccount
{
    public static class WebDevUserAccountWebServiceOptions
    {
        public static ApiClientOptions ApiClientOptions { get; } = new ApiClientOptions();

        public static EndpointDependant<string> Endpoint { get; } = new EndpointDependant<string>
        {
            Production = "https://account.vendor-portal.example/",
            Sandbox    = "https://account-staging.vendor-portal.example/",
            Local      = "https://account-staging.vendor-portal.example/",
        };

        public static IWebServiceEndpoint UseWebDevUserAccountEndpoint(this IWebServiceEndpoints endpoints)
        {
            return endpoints.CreateEndpoint(Endpoint);
        }
    }
}
