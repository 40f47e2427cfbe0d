/*
 * Contract for the category client: the inherited read-only members over CategoryResponse and
 * FilterCategoryRequest, plus a lookup of category localizations.
 */
using System.Threading;
using System.Threading.Tasks;
using Eltador.AssetDeployment2.Dto.Categories;
using Eltador.Authoring.Common.Dtos.Localizations;
using Eltador.WebServices;

namespace Eltador.AssetDeployment2.Client
{
    public interface ICategoryApiClient : IReadOnlyApiClient<CategoryResponse, FilterCategoryRequest>
    {
        Task<LocalizationResponse> GetLocalizationsAsync(CancellationToken cancellationToken = default);
    }
}
