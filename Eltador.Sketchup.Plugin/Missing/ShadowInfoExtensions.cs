/*
 * The place on earth the host's shadow settings describe.
 */
using Eltador.Cad.Views;

namespace Eltador.Sketchup.SketchupApi.Sketchup;

public static class ShadowInfoExtensions
{
    public static GeoLocation GetGeoLocation(this IShadowInfo shadowInfo) =>
        new(shadowInfo.Latitude, shadowInfo.Longitude, shadowInfo.NorthAngle);
}
