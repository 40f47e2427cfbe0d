/*
 * Turns several colour types into an Avalonia Color: System.Drawing.Color, GlmSharp vec3 and vec4
 * with channels scaled 0..1, Avalonia Color and SkiaSharp SKColor. The static Convert does the
 * work, and the binding Convert delegates to it through the shared Instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Eltador.AvaloniaTheme;
using GlmSharp;
using SkiaSharp;
using Color = Avalonia.Media.Color;

namespace Eltador.Views.ValueConverter;

public class ColorConverter : IValueConverter
{
    public static ColorConverter Instance { get; } = new ColorConverter();

    public static Color Convert(object value)
    {
        switch (value)
        {
            case System.Drawing.Color color:
                return new Color(color.A, color.R, color.G, color.B);

            case vec3 vec:
                // A vec3 has no alpha, so it is padded with alpha 1 and ends up fully opaque.
                return ToColor(new vec4(vec, 1));

            case vec4 vec:
                return ToColor(vec);

            case Color color:
                return color;

            case SKColor color:
                return new Color(color.Alpha, color.Red, color.Green, color.Blue);

            default:
                // Any other type throws, so only the five cases above can be bound.
                throw new NotImplementedException();
        }
    }

    private static Color ToColor(vec4 vec)
    {
        // Scales 0..1 channels to 0..255. For example, r=0.5 becomes 127.5, and the byte cast
        // below truncates it to 127.
        vec *= 255;

        // Avalonia's Color constructor takes alpha first, while vec4 stores alpha last, hence the
        // reordering.
        return new Color((byte)vec.a, (byte)vec.r, (byte)vec.g, (byte)vec.b);
    }

    public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // Null is answered with UnsetValue here so that it never reaches the throwing default
        // branch.
        if (value is null)
        {
            return AvaloniaProperty.UnsetValue;
        }

        return Convert(value);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
