/*
 * Filter for categories: a search term on the name and a nested language filter.
 */
using Eltador.Localization.Dto.Languages;
using Eltador.WebServices;
using Eltador.WebServices.Filters;

namespace Eltador.AssetDeployment2.Dto.Categories
{
    public class FilterCategoryRequest : FilterRequest
    {
        public SearchTerm? Name { get; set; }

        public FilterLanguageRequest? Language { get; set; }
    }
}
