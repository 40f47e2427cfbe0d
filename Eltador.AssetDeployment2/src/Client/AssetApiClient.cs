/*
 * Read-only client for assets under "v2/assets/" that adds a paged query and a localization lookup
 * to the inherited ReadOnlyApiClient members. Both query overloads end in the virtual filtered
 * one, so overriding it changes both. The localization call reads the "localizations" sub-path.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Eltador.AssetDeployment2.Dto.Assets;
using Eltador.Authentication;
using Eltador.Authoring.Common.Dtos.Localizations;
using Eltador.Localization.Dto.Languages;
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Client
{
    public class AssetApiClient :
        ReadOnlyApiClient<AssetResponse, FilterAssetRequest?>,
        IAssetApiClient
    {
        public AssetApiClient(IHttpProviders httpProviders, IWebServiceEndpoint endpoint) : base(
            httpProviders, endpoint, @"v2/assets/")
        {
            UseOptions(AssetDeploymentWebServiceOptions.ApiClientOptions);
        }

        public async Task<QueryAssetResponse> QueryAsync(PageOptions pageOptions,
            CancellationToken cancellationToken = default)
        {
            // Typing null as FilterAssetRequest binds the call to the filter overload, so an
            // unfiltered query is just a filtered query with no filter.
            return await QueryAsync(null as FilterAssetRequest, pageOptions, cancellationToken)
                .ConfigureAwait(false);
        }

        public virtual async Task<QueryAssetResponse> QueryAsync(FilterAssetRequest? filter,
            PageOptions pageOptions,
            CancellationToken cancellationToken = default)
        {
            // Reads the "filtered/query" sub-path. The page comes back as QueryAssetResponse,
            // which carries the tag and category count maps next to the page values.
            return await Authorized.GetPageAsync<FilterAssetRequest, AssetResponse, QueryAssetResponse>(filter,
                    pageOptions, @"filtered/query", cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<LocalizationResponse> GetLocalizationsAsync(CancellationToken cancellationToken = default)
        {
            return await Authorized.GetAsync<LocalizationResponse>(@"localizations", cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
