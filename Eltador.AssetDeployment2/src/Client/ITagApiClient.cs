/*
 * Extends a generic client interface, typed to tag responses and tag filter requests, with one
 * asynchronous call that returns localizations and takes an optional cancellation token.
 */
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Client
{
    public interface ITagApiClient : IReadOnlyApiClient<Dto.Tags.TagResponse, Dto.Tags.FilterTagRequest>
    {
      System.Threading.Tasks.Task<Eltador.Authoring.Common.Dtos.Localizations.LocalizationResponse> GetLocalizationsAsync(System.Threading.CancellationToken cancellationToken = default);
    }
}
