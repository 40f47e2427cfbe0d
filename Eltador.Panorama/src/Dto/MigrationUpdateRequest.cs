/*
 * Body put to panorama-migration/existing, linking an old panorama GUID to an existing one.
 */
using System;

namespace Eltador.Panorama.Dto
{
    public class MigrationUpdateRequest
    {
        public Guid OldPanoramaGuid { get; set; }
        public Guid ExistingPanoramaGuid { get; set; }
    }
}
