/*
 * A content provider as returned by the service: its Guid, a plain rather than localized name, and
 * a banner URL.
 */
using System;
using Eltador.WebServices.Options;

namespace Eltador.AssetDeployment2.Dto.ContentProviders
{
    public class ContentProviderResponse : IGuid
    {
        public Guid Guid { get; set; }

        public string Name { get; set; }

        public string BannerUrl { get; set; }
    }
}
