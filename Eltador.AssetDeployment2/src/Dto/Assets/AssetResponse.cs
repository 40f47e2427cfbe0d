/*
 * An asset as returned by the service, keyed by Guid. It links to its category, an optional
 * content provider and its access groups, and carries two revision numbers, its deployment state,
 * a package URL and its variants.
 */
using System;
using System.Collections.Generic;
using Eltador.AssetDeployment2.Dto.Variants;
using Eltador.WebServices.Options;

namespace Eltador.AssetDeployment2.Dto.Assets
{
    public class AssetResponse : IGuid
    {
        public Guid Guid { get; set; }

        public Guid CategoryGuid { get; set; }

        /// <summary>
        /// Nullable, unlike CategoryGuid, so an asset need not have a content provider.
        /// </summary>
        public Guid? ContentProviderGuid { get; set; }

        public int EditingRevision { get; set; }

        public int AuthoringRevision { get; set; }

        public DeploymentState State { get; set; }

        public string PackageUrl { get; set; }

        public ICollection<Guid> AccessGroupGuids { get; set; }

        public ICollection<VariantResponse> Variants { get; set; }
    }
}
