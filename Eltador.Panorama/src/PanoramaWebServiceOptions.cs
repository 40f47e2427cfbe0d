/*
 * Holds the shared API client options and the per-environment base URLs for the current and legacy
 * panorama services. Two extension methods pass these URL sets to
 * IWebServiceEndpoints.CreateEndpoint to get an endpoint. Each static property is created once and
 * shared by every caller.
 */
using Eltador.Endpoints;
using Eltador.WebServices;

namespace Eltador.Panorama
{
    public static class PanoramaWebServiceOptions
    {
        public static ApiClientOptions ApiClientOptions { get; } = new ApiClientOptions();
        public static EndpointDependant<string> Endpoint { get; } = new EndpointDependant<string>
        {
            Production = "https://api.panorama-service.example/v3/",
            Sandbox = "https://api-sandbox.panorama-service.example/v3/",
            Local = "https://localhost:44317/",
        };

        /// <summary>
        /// All three environments use the same legacy URL.
        /// </summary>
        public static EndpointDependant<string> LegacyEndpoint { get; } = new EndpointDependant<string>
        {
            Production = "http://legacy-api.panorama-service.example/v3/",
            Sandbox = "http://legacy-api.panorama-service.example/v3/",
            Local = "http://legacy-api.panorama-service.example/v3/",
        };

        public static IWebServiceEndpoint UsePanoramaEndpoint(this IWebServiceEndpoints endpoints) =>
            endpoints.CreateEndpoint(Endpoint);

        public static IWebServiceEndpoint UseLegacyPanoramaEndpoint(this IWebServiceEndpoints endpoints) =>
            endpoints.CreateEndpoint(LegacyEndpoint);
    }
}
