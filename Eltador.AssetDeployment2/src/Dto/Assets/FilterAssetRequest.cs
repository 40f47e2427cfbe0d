/*
 * Filter for assets that nests the variant, category, content provider and access group filters
 * and adds state and client-version criteria. FilterVariantRequest can in turn hold a
 * FilterAssetRequest, so the two filters can nest each other.
 */
using Eltador.AssetDeployment2.Dto.AccessGroups;
using Eltador.AssetDeployment2.Dto.Categories;
using Eltador.AssetDeployment2.Dto.ContentProviders;
using Eltador.AssetDeployment2.Dto.Variants;
using Eltador.WebServices;
using Eltador.WebServices.Filters;

namespace Eltador.AssetDeployment2.Dto.Assets
{
    public class FilterAssetRequest : FilterRequest
    {
        public FilterVariantRequest? Variant { get; set; }

        public FilterCategoryRequest? Category { get; set; }

        public FilterContentProviderRequest? ContentProvider { get; set; }

        public FilterAccessGroupRequest? AccessGroup { get; set; }

        public OneOrMany<DeploymentState>? State { get; set; }

        public EltadorClientVersion EltadorClientVersion { get; set; }

        /// <summary>
        /// A plain bool, so it stays false unless set.
        /// </summary>
        public bool WithAccessGroupOnly { get; set; }
    }
}
