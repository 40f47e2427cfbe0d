using Eltador.Endpoints;
using Eltador.WebServices;

namespace Eltador.LanguageReporting
{
    /// <summary>
    /// Represents a set of options for configuring the language report API client.
    /// </summary>
    public static class LanguageReportingWebServiceOptions
    {
        /// <summary>
        /// Represents a set of final properties depending on the current application environment.
        /// </summary>
        public static EndpointDependant<string> Endpoint { get; } = new EndpointDependant<string>
        {
            Production = "https://api2.reporting.example/lng/",
            Sandbox = "https://api2-sbx.reporting.example/lng/",
            Local = "https://api2-sbx.reporting.example/lng/"
        };

        /// <summary>
        /// Represents a set of API keys for language report client depending on the current application environment.
        /// </summary>
        internal static readonly EndpointDependant<string> ApiKeys = new EndpointDependant<string>
        {
            Production = "<production-api-key>",
            Sandbox = "<sandbox-api-key>",
            Local = "<sandbox-api-key>"
        };

        /// <summary>
        /// Represents a set of options for configuring a language report API client.
        /// </summary>
        public static ApiClientOptions ApiClientOptions { get; } = new ApiClientOptions();

        /// <summary>
        /// Creates the language reporting endpoint for the current application environment.
        /// </summary>
        public static IWebServiceEndpoint UseLanguageReportingEndpoint(this IWebServiceEndpoints endpoints)
        {
            // The endpoint is chosen from the environment-dependent addresses in Endpoint. Local
            // shares the sandbox address, so local runs report to the sandbox service rather than
            // production.
            return endpoints.CreateEndpoint(Endpoint);
        }
    }
}
