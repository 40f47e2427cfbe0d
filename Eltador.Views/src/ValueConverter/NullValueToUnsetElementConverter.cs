/*
 * Replaces null or whitespace-only string values with the converter parameter. On the way back, it
 * turns the parameter into null again.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Eltador.Views.ValueConverter;

[SuppressMessage("ReSharper", "UnusedType.Global")]
public class NullValueToUnsetElementConverter : IValueConverter
{
    public static NullValueToUnsetElementConverter Instance { get; } = new ();

    public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        if (value is null)
        {
            // If no parameter is given, null is returned.
            return parameter!;
        }

        if (value is string text && string.IsNullOrWhiteSpace(text))
        {
            return parameter!;
        }

        return value;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // This is a reference comparison on object, so an equal string held in a different
        // instance is passed through rather than turned back into null.
        if (value == parameter)
        {
            return null;
        }

        return value;
    }
}
