/*
 * Read-only client for access groups under "v2/access-groups/", filtered by
 * FilterAccessGroupRequest. All reading members come from ReadOnlyApiClient, and the constructor
 * only attaches the shared AssetDeploymentWebServiceOptions.
 */
using System.Diagnostics.CodeAnalysis;
using Eltador.AssetDeployment2.Dto.AccessGroups;
using Eltador.Authentication;
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Client
{
    [SuppressMessage("ReSharper", "UnusedType.Global")]
    public class AccessGroupApiClient :
        ReadOnlyApiClient<AccessGroupResponse, FilterAccessGroupRequest>,
        IAccessGroupApiClient
    {
        public AccessGroupApiClient(IHttpProviders httpProviders, IWebServiceEndpoint endpoint) : base(
            httpProviders, endpoint, @"v2/access-groups/")
        {
            UseOptions(AssetDeploymentWebServiceOptions.ApiClientOptions);
        }
    }
}
