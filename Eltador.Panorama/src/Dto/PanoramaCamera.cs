/*
 * Camera pose sent with panoramas: position as X, Y and Z plus orientation as roll, pitch and yaw,
 * all floats.
 */
namespace Eltador.Panorama.Dto
{
    public class PanoramaCamera
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public float Roll { get; set; }
        public float Pitch { get; set; }
        public float Yaw { get; set; }
    }
}
