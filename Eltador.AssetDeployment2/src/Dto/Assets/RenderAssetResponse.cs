/*
 * Reduced asset view for rendering: the Guid, package URL, both revision numbers, and variants
 * that carry only a Guid, attributes and an order value.
 */
using System;
using System.Collections.Generic;
using Eltador.AssetDeployment2.Dto.Variants;
using Eltador.WebServices.Options;

namespace Eltador.AssetDeployment2.Dto.Assets
{
    public class RenderAssetResponse : IGuid
    {
        public Guid Guid { get; set; }

        public string PackageUrl { get; set; }

        public int EditingRevision { get; set; }

        public int AuthoringRevision { get; set; }

        public ICollection<RenderVariantResponse> Variants { get; set; }
    }
}
