/*
 * Read-only client for content providers under "v2/content-providers/", filtered by
 * FilterContentProviderRequest. It adds no members of its own, only the shared serializer options
 * set in the constructor.
 */
using System.Diagnostics.CodeAnalysis;
using Eltador.AssetDeployment2.Dto.ContentProviders;
using Eltador.Authentication;
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Client
{
    [SuppressMessage("ReSharper", "UnusedType.Global")]
    public class ContentProviderApiClient :
        ReadOnlyApiClient<ContentProviderResponse, FilterContentProviderRequest>,
        IContentProviderApiClient
    {
        public ContentProviderApiClient(IHttpProviders providers, IWebServiceEndpoint endpoint) : base(providers,
            endpoint, @"v2/content-providers/")
        {
            UseOptions(AssetDeploymentWebServiceOptions.ApiClientOptions);
        }
    }
}
