/*
 * Holds static, process-wide web standalone settings: one shared ApiClientOptions instance and
 * base addresses for production, sandbox and local use. UseWebStandaloneEndpoint hands those
 * addresses to the endpoints factory, which builds the endpoint.
 */
using Eltador.Endpoints;
using Eltador.WebServices;

namespace Eltador.WebStandalone
{
    public static class WebStandaloneWebServiceOptions
    {
        public static ApiClientOptions ApiClientOptions { get; } = new ApiClientOptions();

        public static EndpointDependant<string> Endpoint { get; } = new EndpointDependant<string>
        {
            Production = "https://api2.example/v1/api/",
            Sandbox = "https://api2-sbx.example/v1/api/",
            Local = "https://localhost:44374/api/",
        };

        public static IWebServiceEndpoint UseWebStandaloneEndpoint(this IWebServiceEndpoints endpoints) => endpoints.CreateEndpoint(Endpoint);
    }
}
