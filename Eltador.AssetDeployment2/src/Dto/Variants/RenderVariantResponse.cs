/*
 * Reduced variant view used inside RenderAssetResponse: the Guid, the attributes and an order
 * value.
 */
using System;
using Eltador.WebServices.Options;

namespace Eltador.AssetDeployment2.Dto.Variants
{
    public class RenderVariantResponse : IGuid
    {
        public Guid Guid { get; set; }

        public VariantAttributes Attributes { get; set; }

        public int Order { get; set; }
    }
}
