/*
 * Returned when an upload or replace is requested: the target GUID and separate image and
 * thumbnail upload URLs.
 */
using System;

namespace Eltador.Panorama.Dto
{
    public class AccountPanoramaUploadData
    {
        public Guid Guid { get; set; }
        public string ImageUploadUrl { get; set; }
        public string ThumbnailUploadUrl { get; set; }
    }
}
