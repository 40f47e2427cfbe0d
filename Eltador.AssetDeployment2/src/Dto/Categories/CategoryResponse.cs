/*
 * A category as returned by the service: its Guid, localized name and icon URL.
 */
using System;
using Eltador.Localization.Dto;
using Eltador.WebServices.Options;

namespace Eltador.AssetDeployment2.Dto.Categories
{
    public class CategoryResponse : IGuid
    {
        public Guid Guid { get; set; }

        public LocalizedString Name { get; set; }

        public string IconUrl { get; set; }
    }
}
