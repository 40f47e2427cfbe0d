/*
 * Filter for access groups: a search term on the name and one or several exact access codes.
 */
using Eltador.WebServices;
using Eltador.WebServices.Filters;

namespace Eltador.AssetDeployment2.Dto.AccessGroups
{
    public class FilterAccessGroupRequest : FilterRequest
    {
        public SearchTerm? Name { get; set; }

        public OneOrMany<string>? AccessCode { get; set; }
    }
}
