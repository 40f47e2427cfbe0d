/*
 * Contract for languages that adds lookups by CultureInfo to the read-only members, either one
 * language by its culture or several in one call.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Eltador.Localization.Dto.Languages;
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Client
{
    public interface ILanguageApiClient : IReadOnlyApiClient<LanguageResponse, FilterLanguageRequest>
    {
        Task<LanguageResponse> GetAsync(CultureInfo isoCode, CancellationToken cancellationToken = default);

        Task<ICollection<LanguageResponse>> GetRangeAsync(IEnumerable<CultureInfo> languages,
            CancellationToken cancellationToken = default);
    }
}
