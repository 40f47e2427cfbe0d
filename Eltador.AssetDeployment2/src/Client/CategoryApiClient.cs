/*
 * Read-only client for categories under "v2/categories/", filtered by name or language, with one
 * extra call that fetches the category localizations. The constructor attaches the shared
 * serializer options before any request is made.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Eltador.AssetDeployment2.Dto.Categories;
using Eltador.Authentication;
using Eltador.Authoring.Common.Dtos.Localizations;
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Client
{
    [SuppressMessage("ReSharper", "UnusedType.Global")]
    public class CategoryApiClient :
        ReadOnlyApiClient<CategoryResponse, FilterCategoryRequest>,
        ICategoryApiClient
    {
        public CategoryApiClient(IHttpProviders provider, IWebServiceEndpoint endpoint) : base(provider,
            endpoint, @"v2/categories/")
        {
            UseOptions(AssetDeploymentWebServiceOptions.ApiClientOptions);
        }

        public async Task<LocalizationResponse> GetLocalizationsAsync(CancellationToken cancellationToken = default)
        {
            // The path is relative to the client's base path, so the request goes to the
            // categories "localizations" sub-path; the tag and asset clients use the same pattern.
            return await Authorized
                .GetAsync<LocalizationResponse>(@"localizations", cancellationToken: cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
