/*
 * Result of request_upload: the view key and link, the link that deletes the panorama, and the
 * upload URL.
 */
using System;

namespace Eltador.Panorama.Dto
{
    public class OngoingPanoramaRequest
    {
        public Guid ViewKey { get; set; }
        public string ViewLink { get; set; }
        public string DeleteLink { get; set; }
        public string UploadUrl { get; set; }
    }
}
