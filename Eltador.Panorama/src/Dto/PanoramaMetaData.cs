/*
 * Licence ID, user ID and stereo flag, posted to request an online panorama upload.
 */
namespace Eltador.Panorama.Dto
{
    public class PanoramaMetaData
    {
        public string LicenseId { get; set; }
        public string UserId { get; set; }
        public bool IsStereo { get; set; }
    }
}
