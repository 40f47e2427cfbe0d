/*
 * Adds an account panorama's GUID, title, project, size, camera pose and creation time to the base
 * metadata posted when an upload finishes.
 */
using System;

namespace Eltador.Panorama.Dto
{
    public class AccountPanoramaMetaData : PanoramaMetaData
    {
        public Guid PanoramaGuid { get; set; }
        public string Title { get; set; }
        public string ProjectName { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public PanoramaCamera Camera { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
