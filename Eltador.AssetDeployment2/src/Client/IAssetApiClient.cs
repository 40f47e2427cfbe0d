/*
 * Contract for the asset client: the inherited read-only members, plus paged queries with or
 * without a filter that return QueryAssetResponse, and a localization lookup.
 */
using System.Threading;
using System.Threading.Tasks;
using Eltador.AssetDeployment2.Dto.Assets;
using Eltador.Authoring.Common.Dtos.Localizations;
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Client
{
    public interface IAssetApiClient : IReadOnlyApiClient<AssetResponse, FilterAssetRequest?>
    {
        /// <summary>
        /// Behaves like the filtered overload called with no filter.
        /// </summary>
        Task<QueryAssetResponse> QueryAsync(PageOptions pageOptions,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<QueryAssetResponse> QueryAsync(FilterAssetRequest? filter,
            PageOptions pageOptions,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<LocalizationResponse> GetLocalizationsAsync(CancellationToken cancellationToken = default);
    }
}
