/*
 * Converts normal-map intensity between the host's scale and the renderer's scale, using a
 * logarithmic curve and its exact inverse. Zero or negative input maps to 0 in both directions.
 */
using System;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Materials;

/// <summary>
/// Some math to convert between sketchup settings and eltador settings
/// </summary>
public static class SketchupMaterialConversions
{
    /// <summary>
    /// Currently im just copying what the default material transferring from sketchup to eltador does
    /// As far as i remember + - is left and right and <0 is maximum 1
    ///        0    +0.2    +0.4    +0.6     +1 
    ///   -0.2   0.0     1     1.5     2     4
    ///   -0.4   0.0     1     1.5     2     4
    ///   -0.6   0.0     1     1.5     2     4
    ///     -1   0.0     1     1.5     2     4
    /// </summary>
    /// <param name="nativeNormalIntensity"></param>
    /// <returns></returns>
    public static double SketchupNormalIntensityToEltador(double nativeNormalIntensity)
    {
        if (nativeNormalIntensity <= 0)
            return 0;
        // Scales ln(x + 1) so that a host value of 5 maps to 2. For example, 1 gives 2 · ln 2 / ln
        // 6 ≈ 0.774.
        return ((2.0) / Math.Log(6)) * Math.Log(nativeNormalIntensity + 1);
    }
    // from eltador wiki
    // let sketchupIntensity = Math.pow(6, value / 2) - 1
    public static double EltadorIntensityToSketckup(double eltadorNormalIntensity)
    {
        if (eltadorNormalIntensity <= 0)
            return 0;
        // Inverse of the curve above: 2 gives 6^1 − 1 = 5, and 0.774 gives back about 1.
        return Math.Pow(6, eltadorNormalIntensity / 2) - 1;
    }
}
