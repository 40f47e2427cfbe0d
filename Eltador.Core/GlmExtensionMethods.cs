/*
 * Conversions between GlmSharp types.
 */
using GlmSharp;

namespace Eltador.ExtensionMethods;

public static class GlmExtensionMethods
{
    public static vec3 ToFloatVec3(this dvec3 value) => (vec3)value;

    /// <summary>Whether the transformation mirrors (its 3×3 part has a negative determinant).</summary>
    public static bool IsMirrored(this dmat4 m) =>
        m.m00 * (m.m11 * m.m22 - m.m12 * m.m21) - m.m10 * (m.m01 * m.m22 - m.m02 * m.m21) + m.m20 * (m.m01 * m.m12 - m.m02 * m.m11) < 0;
}
