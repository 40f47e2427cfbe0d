/*
 * Body posted to finish replacing a panorama; it repeats the stereo flag, user, project, size and
 * camera itself instead of inheriting PanoramaMetaData.
 */
using System;

namespace Eltador.Panorama.Dto
{
    public class AccountPanoramaReplaceRequest
    {
        public Guid PanoramaGuid { get; set; }
        public bool IsStereo { get; set; }
        public string ProjectName { get; set; }
        public string UserId { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public PanoramaCamera Camera { get; set; }
    }
}
