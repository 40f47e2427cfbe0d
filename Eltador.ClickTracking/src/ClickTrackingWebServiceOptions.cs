/*
 * Static settings for the click-tracking service, kept per endpoint type: base URLs and API keys,
 * plus an extension that builds a web-service endpoint from the URL set; the client uses both.
 */
using Eltador.Endpoints;
using Eltador.WebServices;

namespace Eltador.ClickTracking
{
    public static class ClickTrackingWebServiceOptions
    {
        public static ApiClientOptions ApiClientOptions { get; } = new ApiClientOptions();

        public static EndpointDependant<string> Endpoint { get; } = new EndpointDependant<string>()
        {
            Production = "https://api.tracking-service.example/clicktracking/",
            Sandbox = "https://api-sbx.tracking-service.example/clicktracking/",
            Local = "https://api-sbx.tracking-service.example/clicktracking/"
        };

        /// <summary>
        /// Internal, so only this assembly reads the keys; Local reuses the Sandbox key, just as it
        /// reuses the Sandbox URL.
        /// </summary>
        internal static EndpointDependant<string> ApiKeys { get; } = new EndpointDependant<string>()
        {
            Production = "<PRODUCTION_API_KEY>",
            Sandbox = "<SANDBOX_API_KEY>",
            Local = "<SANDBOX_API_KEY>"
        };

        public static IWebServiceEndpoint UseClickTrackingEndpoint(this IWebServiceEndpoints endpoints) => endpoints.CreateEndpoint(Endpoint);
    }
}
