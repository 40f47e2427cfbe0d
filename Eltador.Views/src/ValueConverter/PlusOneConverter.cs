/*
 * Adds one when showing an integer and subtracts one when writing back, then converts the result
 * to the binding's target type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.ValueConverter;

[SuppressMessage("ReSharper", "UnusedType.Global")]
public class PlusOneConverter : IValueConverter
{
    public static PlusOneConverter Instance { get; } = new PlusOneConverter();

    public object Convert(
        object? value,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        // Convert.ToInt32 turns null into 0, so null shows as 1. It parses strings with the
        // culture and rounds fractional numbers.
        return System.Convert.ChangeType(System.Convert.ToInt32(value, culture) + 1, targetType);
    }

    public object ConvertBack(
        object? value,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        return System.Convert.ChangeType(System.Convert.ToInt32(value, culture) - 1, targetType);
    }
}
