using Eltador.Endpoints;
using Eltador.WebServices;

using Newtonsoft.Json.Converters;

namespace Eltador.Versioning
{

    /// <summary>
    /// Provides default options for configuring the Versioning web service client adaptor.
    /// This static class encapsulates API client settings, endpoint definitions,
    /// and a convenient extension method for endpoint registration.
    /// </summary>
    public static class VersioningWebServiceOptions
    {

        /// <summary>
        /// Gets the default <see cref="ApiClientOptions"/> for the Versioning web service.
        /// Configures the Newtonsoft.Json serializer settings to ensure enums are
        /// serialized and deserialized as their string representations.
        /// </summary>
        /// <value>The default <see cref="ApiClientOptions"/> instance.</value>
        public static ApiClientOptions ApiClientOptions { get; } = new ApiClientOptions
        {
            SerializerSettings = { Converters = { new StringEnumConverter() } }
        };

        /// <summary>
        /// Gets the default environment-specific endpoint configuration for the production API.
        /// </summary>
        /// <value>The environment-dependant endpoint definition.</value>
        public static EndpointDependant<string> Endpoint { get; } = new()
        {
            Production = "https://api2.updates.example/v2/",
            Sandbox = "https://api2-sbx.updates.example/v2/",
            Local = "https://localhost:44350/"
        };

        /// <summary>
        /// Extension method for easier creation of the Versioning API endpoint.
        /// </summary>
        /// <param name="endpoints"></param>
        /// <returns>A <see cref="IWebServiceEndpoint"/> that can be used to instanciate a proper API client.</returns>
        public static IWebServiceEndpoint UseVersioningEndpoint(this IWebServiceEndpoints endpoints)
        {
            // Only Endpoint is used here, so the environment chosen inside CreateEndpoint decides
            // which of the three base addresses the client talks to.
            return endpoints.CreateEndpoint(Endpoint);
        }

    }
}
