/*
 * Server view of an account panorama: the uploaded metadata plus view GUID and link, image and
 * thumbnail download URLs, deletion and trial flags, and view statistics.
 */
using System;

namespace Eltador.Panorama.Dto
{
    public class AccountPanoramaServerStateData : AccountPanoramaMetaData
    {
        public Guid AccountViewGuid { get; set; }
        public string ViewLink { get; set; }
        public string ImageDownloadUrl { get; set; }
        public string ThumbnailDownloadUrl { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsTrial { get; set; }
        public int ViewCount { get; set; }
        public string LastView { get; set; }
    }
}
