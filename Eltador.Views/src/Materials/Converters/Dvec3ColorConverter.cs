using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using GlmSharp;
using System;
using System.Globalization;

namespace Eltador.Views.Materials.Converters;

/// <summary>
/// A material colour (red, green and blue from 0 to 1) as "#RRGGBB" text for editing, or as a brush
/// for its swatch; text converts back to the colour.
/// </summary>
public class Dvec3ColorConverter : IValueConverter
{
    public static Dvec3ColorConverter Instance { get; } = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not dvec3 color)
        {
            return null;
        }
        var avaloniaColor = Color.FromRgb(ToByte(color.x), ToByte(color.y), ToByte(color.z));
        return targetType.IsAssignableFrom(typeof(SolidColorBrush))
            ? new SolidColorBrush(avaloniaColor)
            : $"#{avaloniaColor.R:X2}{avaloniaColor.G:X2}{avaloniaColor.B:X2}";
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string text && Color.TryParse(text.Trim(), out var color)
            ? new dvec3(color.R / 255.0, color.G / 255.0, color.B / 255.0)
            : BindingOperations.DoNothing;

    private static byte ToByte(double channel) => (byte)Math.Round(Math.Clamp(channel, 0, 1) * 255);
}
