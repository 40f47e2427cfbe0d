/*
 * Filter for tags, shaped like the category filter: a name search term and a nested language
 * filter.
 */
using Eltador.Localization.Dto.Languages;
using Eltador.WebServices;
using Eltador.WebServices.Filters;

namespace Eltador.AssetDeployment2.Dto.Tags
{
    public class FilterTagRequest : FilterRequest
    {
        public SearchTerm? Name { get; set; }

        public FilterLanguageRequest? Language { get; set; }
    }
}
