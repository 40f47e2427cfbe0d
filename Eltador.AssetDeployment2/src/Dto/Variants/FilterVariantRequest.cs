/*
 * Filter for variants that combines a nested asset filter, a tag filter, name and description
 * search terms, a language filter and variant attributes. Through Asset, a variant filter can
 * reach back into asset criteria.
 */
using Eltador.AssetDeployment2.Dto.Assets;
using Eltador.AssetDeployment2.Dto.Tags;
using Eltador.Localization.Dto.Languages;
using Eltador.WebServices;
using Eltador.WebServices.Filters;

namespace Eltador.AssetDeployment2.Dto.Variants
{
    public class FilterVariantRequest : FilterRequest
    {
        public FilterAssetRequest? Asset { get; set; }

        public FilterTagRequest? Tag { get; set; }

        public SearchTerm? Name { get; set; }

        public SearchTerm? Description { get; set; }

        public FilterLanguageRequest? Language { get; set; }

        public VariantAttributes? Attributes { get; set; }
    }
}
