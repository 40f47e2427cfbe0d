/*
 * Filter for content providers, by a search term on the name only.
 */
using Eltador.WebServices;
using Eltador.WebServices.Filters;

namespace Eltador.AssetDeployment2.Dto.ContentProviders
{
    public class FilterContentProviderRequest : FilterRequest
    {
        public SearchTerm? Name { get; set; }
    }
}
