/*
 * Read-only client for variants under "v2/variants/", filtered by FilterVariantRequest. Beyond the
 * inherited members, it only attaches the shared serializer options in the constructor.
 */
using System.Diagnostics.CodeAnalysis;
using Eltador.AssetDeployment2.Dto.Variants;
using Eltador.Authentication;
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Client
{
    [SuppressMessage("ReSharper", "UnusedType.Global")]
    public class VariantApiClient : ReadOnlyApiClient<VariantResponse, FilterVariantRequest>, IVariantApiClient
    {
        public VariantApiClient(IHttpProviders httpProviders, IWebServiceEndpoint endpoint) : base(
            httpProviders, endpoint, @"v2/variants/")
        {
            UseOptions(AssetDeploymentWebServiceOptions.ApiClientOptions);
        }
    }
}
