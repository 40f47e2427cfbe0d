/*
 * Read-only client for tags under "v2/tags/", filtered by name or language, plus a lookup of tag
 * localizations. It mirrors the category client, with the same shared options and the same
 * "localizations" sub-path relative to its own base.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Eltador.AssetDeployment2.Dto.Tags;
using Eltador.Authentication;
using Eltador.Authoring.Common.Dtos.Localizations;
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Client
{
    [SuppressMessage("ReSharper", "UnusedType.Global")]
    public class TagApiClient :
        ReadOnlyApiClient<TagResponse, FilterTagRequest>,
        ITagApiClient
    {
        public TagApiClient(IHttpProviders providers, IWebServiceEndpoint endpoint) : base(providers,
            endpoint, @"v2/tags/")
        {
            UseOptions(AssetDeploymentWebServiceOptions.ApiClientOptions);
        }

        public async Task<LocalizationResponse> GetLocalizationsAsync(CancellationToken cancellationToken = default)
        {
            // Reads the tags "localizations" sub-path, honouring the caller's cancellation token.
            return await Authorized
                .GetAsync<LocalizationResponse>(@"localizations", cancellationToken: cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
