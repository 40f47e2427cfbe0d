/*
 * Maps a bound number through a signed root curve and back, reading both value and parameter
 * through NumericTypeConverter with the given culture. Convert raises |x| to 1/e and ConvertBack
 * raises it to e, each restoring the sign afterwards, so the two undo each other up to rounding. A
 * missing parameter defaults to 1, which leaves values unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Avalonia.Media;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.ValueConverter;

/// <summary>
/// Maps a value by |x|^(1/e) keeping its sign; with e = 2, 9 becomes 3 and -9 becomes -3.
/// </summary>
public sealed class ExponentialConverter : MarkupSingletonValueConverter<ExponentialConverter>
{
    public override object Convert(
        object? value,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        // Only double targets are produced here; any other target type throws instead of returning
        // UnsetValue.
        if (targetType != typeof(double))
        {
            throw new NotSupportedException();
        }

        // Parameter is e, the curvature
        parameter ??= 1d;
        double e = NumericTypeConverter.GetDoubleFromNumeric(parameter, culture);
        double sample = NumericTypeConverter.GetDoubleFromNumeric(value, culture);
        // Math.Sign yields 0 for 0, so zero stays zero; with e = 3, -8 gives about 2 * -1 = -2.
        return Math.Pow(Math.Abs(sample), 1 / e) * Math.Sign(sample);
    }

    public override object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        parameter ??= 1d;
        double e = NumericTypeConverter.GetDoubleFromNumeric(parameter, culture);
        double sample = NumericTypeConverter.GetDoubleFromNumeric(value, culture);
        // Inverse of Convert: with e = 2, -3 gives 9 * -1 = -9.
        double result = Math.Pow(Math.Abs(sample), e) * Math.Sign(sample);

        // float is accepted only on the way back, by narrowing the double result.
        if (targetType == typeof(float))
        {
            return (float)result;
        }
        if (targetType == typeof(double))
        {
            return result;
        }

        throw new NotSupportedException();
    }
}
