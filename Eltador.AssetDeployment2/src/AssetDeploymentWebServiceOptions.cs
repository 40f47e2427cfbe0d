/*
 * Shared setup for the asset-deployment web service. It holds one set of client options whose JSON
 * serializer carries extra converters, the sandbox, production and local base addresses, and an
 * extension that turns those addresses into an endpoint.
 */
using Eltador.Endpoints;
using Eltador.WebServices;
using Eltador.WebServices.Serialization;
using Newtonsoft.Json.Converters;

namespace Eltador.AssetDeployment2
{
    public static class AssetDeploymentWebServiceOptions
    {
        /// <summary>
        /// Newtonsoft's VersionConverter writes System.Version values as strings, and
        /// StringEnumConverter writes enums such as DeploymentState by name rather than by number.
        /// </summary>
        public static ApiClientOptions ApiClientOptions { get; } = new ApiClientOptions
        {
            SerializerSettings =
                { Converters = { new VersionConverter(), new EltadorClientVersionJsonConverter(), new StringEnumConverter() } },
        };

        public static EndpointDependant<string> Endpoint { get; } = new EndpointDependant<string>
        {
            Sandbox = @"https://api2-sbx.assetservice.example/assetdeployment2/",
            Production = @"https://api2.assetservice.example/assetdeployment2/",
            Local = @"https://localhost:44308/"
        };

        public static IWebServiceEndpoint UseAssetDeploymentEndpoint(this IWebServiceEndpoints endpoints) =>
            endpoints.CreateEndpoint(Endpoint);
    }
}
