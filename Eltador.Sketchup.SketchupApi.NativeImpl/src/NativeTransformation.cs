/*
 * Converts a native 4×4 transformation into a GlmSharp matrix, dividing every element by V33 so
 * the final entry is exactly 1. For example, with V33 = 2, V03 = 10 becomes 5.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

internal static class NativeTransformation
{
    public static dmat4 ToGlm(SUTransformation m)
    {
        var scaleFactor = m.V33;
        // The corner is written as 1 directly; if V33 is zero, the other entries become infinity
        // or NaN.
        return new dmat4(
            m.V00 / scaleFactor, m.V10 / scaleFactor, m.V20 / scaleFactor, m.V30 / scaleFactor,
            m.V01 / scaleFactor, m.V11 / scaleFactor, m.V21 / scaleFactor, m.V31 / scaleFactor,
            m.V02 / scaleFactor, m.V12 / scaleFactor, m.V22 / scaleFactor, m.V32 / scaleFactor,
            m.V03 / scaleFactor, m.V13 / scaleFactor, m.V23 / scaleFactor, 1d);
    }
}
