/*
 * Conversions between GlmSharp types.
 */
using GlmSharp;

namespace Eltador.ExtensionMethods;

public static class GlmExtensionMethods
{
    public static vec3 ToFloatVec3(this dvec3 value) => (vec3)value;
}
