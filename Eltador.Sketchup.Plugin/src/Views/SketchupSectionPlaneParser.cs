/*
 * Reads the model's active section plane, if any, and maps it into the renderer's frame.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.UnitConversion;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Views;

public class SketchupSectionPlaneParser
{
    public static dvec4? ParseActiveSectionPlane(IModel model)
    {
        dvec4? activeSectionPlane = model.ActiveSectionPlane();
        // transform the plane to the Y-up coordinate system
        return activeSectionPlane.HasValue
            ? Transform(activeSectionPlane.Value)
            : null;
    }

    private static dvec4 Transform(dvec4 p)
    {
        // The normal (x, y, z) becomes (-x, -z, y) and the offset goes from inches to metres, so
        // (0, 0, 1, 39.37) maps to about (0, -1, 0, 1).
        return new dvec4(-p.x, -p.z, p.y, LengthUnitConverter.InchToMeter(p.w));
    }
}
