/*
 * A variant as returned by the service: its Guid, the owning asset's Guid, localized name and
 * description, tag Guids, attributes, thumbnail and outline URLs, and an order value.
 */
using System;
using System.Collections.Generic;
using Eltador.Localization.Dto;
using Eltador.WebServices.Options;

namespace Eltador.AssetDeployment2.Dto.Variants
{
    public class VariantResponse : IGuid
    {
        public Guid Guid { get; set; }

        public Guid AssetGuid { get; set; }

        public LocalizedString Name { get; set; }

        public LocalizedString Description { get; set; }

        public ICollection<Guid> TagGuids { get; set; }

        public VariantAttributes Attributes { get; set; }

        public string ThumbnailUrl { get; set; }

        public string OutlineUrl { get; set; }

        public int Order { get; set; }
    }
}
