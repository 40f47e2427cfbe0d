/*
 * Pairs an account panorama's server state with its position index in a tour.
 */
namespace Eltador.Panorama.Dto
{
    public class TourPanorama
    {
        public int Index { get; set; }
        public AccountPanoramaServerStateData PanoramaMetaData { get; set; }
    }
}
