/*
 * Maps a numeric bound value to its base-10 logarithm and maps back with 10^x. For example, 1000
 * becomes 3, and 3 becomes 1000 again. Input is read through NumericTypeConverter, so unsupported
 * types throw.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Avalonia.Media;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.ValueConverter;

public sealed class LogarithmicConverter : MarkupSingletonValueConverter<LogarithmicConverter>
{
    public override object Convert(
        object? value,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        // The forward direction only produces doubles; any other target type throws.
        if (targetType != typeof(double))
        {
            throw new NotSupportedException();
        }

        // Math.Log10 returns negative infinity for 0 and NaN for negative input.
        return Math.Log10(NumericTypeConverter.GetDoubleFromNumeric(value, culture));
    }

    public override object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        double sample = NumericTypeConverter.GetDoubleFromNumeric(value, culture);
        double result = Math.Pow(10d, sample);

        if (targetType == typeof(float))
        {
            // A float target narrows the double, which can lose precision for large exponents.
            return (float)result;
        }
        if (targetType == typeof(double))
        {
            return result;
        }

        throw new NotSupportedException();
    }
}
