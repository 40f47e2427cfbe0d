/*
 * Read-only client for render assets under "v2/render-assets/". It returns RenderAssetResponse but
 * filters with the same FilterAssetRequest as the asset client, and its only own code is the
 * constructor that attaches the shared options.
 */
using System.Diagnostics.CodeAnalysis;
using Eltador.AssetDeployment2.Dto.Assets;
using Eltador.Authentication;
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Client
{
    [SuppressMessage("ReSharper", "UnusedType.Global")]
    public class RenderAssetApiClient :
        ReadOnlyApiClient<RenderAssetResponse, FilterAssetRequest?>,
        IRenderAssetApiClient
    {
        public RenderAssetApiClient(IHttpProviders httpProviders, IWebServiceEndpoint endpoint) : base(
            httpProviders, endpoint, @"v2/render-assets/")
        {
            UseOptions(AssetDeploymentWebServiceOptions.ApiClientOptions);
        }
    }
}
