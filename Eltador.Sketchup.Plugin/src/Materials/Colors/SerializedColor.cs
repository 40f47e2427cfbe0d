/*
 * An immutable RGB colour with one byte per channel that converts to and from a GlmSharp double
 * vector.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Eltador.UnitConversion;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Materials.Colors;

public readonly struct SerializedColor
{
    public SerializedColor(byte r, byte g, byte b)
    {
        R = r;
        G = g;
        B = b;
    }

    public byte R { get; }
    public byte G { get; }
    public byte B { get; }

    public dvec3 ToDvec3()
    {
        // Each channel maps into 0 to 1 by dividing by 255, so 255 gives 1.0 and 51 gives 0.2.
        return new dvec3(R / 255.0, G / 255.0, B / 255.0);
    }

    public static SerializedColor FromDvec3(dvec3 color)
    {
        return new SerializedColor(
            ColorUnitConverter.LinearDoubleToRgbByte(color.x),
            ColorUnitConverter.LinearDoubleToRgbByte(color.y),
            ColorUnitConverter.LinearDoubleToRgbByte(color.z)
        );
    }
}
