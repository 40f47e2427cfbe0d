/*
 * Marker mode for a tour; without explicit values the members are numbered 0, 1 and 2.
 */
namespace Eltador.Panorama.Dto
{
    public enum TourMode
    {
        NoMarker,
        TwoMarker,
        AllMarkers
    }
}
