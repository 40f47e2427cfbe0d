/*
 * Converts colours to and from "#RRGGBB" hex strings. Parsing accepts seven or nine characters and
 * returns the default colour, all channels zero, for any other length or for bad digits.
 */
using System;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Materials.Colors;

public static class ColorSerializer
{
    public static string FromColor(SerializedColor color)
    {
        // X2 always writes two upper-case digits, so 10 becomes "0A".
        return $"#{color.R:X2}{color.G:X2}{color.B:X2}";
    }

    public static SerializedColor ToColor(string value)
    {
        try
        {
            if (value.Length == 7 && value[0] == '#')
            {
                return new SerializedColor(
                    ParseHexByte(value, 1),
                    ParseHexByte(value, 3),
                    ParseHexByte(value, 5)
                );
            }
            // The two digits after '#' are skipped, so "#80FF0000" reads as red 255, green 0, blue
            // 0.
            if (value.Length == 9 && value[0] == '#') //Alpha format
            {
                return new SerializedColor(
                    ParseHexByte(value, 3),
                    ParseHexByte(value, 5),
                    ParseHexByte(value, 7)
                );
            }
        }
        catch { return default; }

        return default;
    }

    private static int ParseHexChar(char c)
    {
        return c switch
        {
            >= '0' and <= '9' => c - '0',
            >= 'a' and <= 'f' => c - 'a' + 10,
            >= 'A' and <= 'F' => c - 'A' + 10,
            _ => throw new FormatException("Invalid hex character color")
        };
    }

    private static byte ParseHexByte(string str, int offset)
    {
        // Upper- and lower-case digits both work; "7f" gives 7 * 16 + 15 = 127.
        return (byte)(ParseHexChar(str[offset]) * 16 + ParseHexChar(str[offset + 1]));
    }
}
