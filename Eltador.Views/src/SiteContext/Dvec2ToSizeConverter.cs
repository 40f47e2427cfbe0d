/*
 * Binding converter that maps a GlmSharp double vector to an Avalonia Size (x to Width, y to
 * Height) and back. A null value makes the unboxing cast throw NullReferenceException, and a value
 * of another type makes it throw InvalidCastException.
 */
using Avalonia;
using Avalonia.Data.Converters;
using GlmSharp;
using System;
using System.Globalization;
using Vector2 = GlmSharp.dvec2;
using Size = Avalonia.Size;

namespace Eltador.Views.SiteContext;

public class Dvec2ToSizeConverter : IValueConverter
{
    public static Dvec2ToSizeConverter Instance { get; } = new Dvec2ToSizeConverter();

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var vector = (Vector2)value!;
        return new Size(vector.x, vector.y);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var size = (Size)value!;
        return new Vector2(size.Width, size.Height);
    }
}
