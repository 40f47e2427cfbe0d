/*
 * Scales a bound number by a factor passed as the converter parameter, and divides it back out in
 * ConvertBack, reading both numbers through NumericTypeConverter in the given culture. Each
 * direction wraps all of its work in a catch-all, so parse errors and the NotSupportedException
 * thrown for unsupported target types alike end as UnsetValue.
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

/// <summary>
/// Multiplies by the parameter, default 1; any conversion failure yields UnsetValue instead of
/// throwing.
/// </summary>
public class FactorConverter : IValueConverter
{
    /// <summary>
    /// Shared instance so bindings can reuse one converter.
    /// </summary>
    public static FactorConverter Instance { get; } = new FactorConverter();

    public object Convert(
        object? value,
        Type targetType,
        object? parameter,
        System.Globalization.CultureInfo culture)
    {
        try
        {
            // Null is rejected before parsing in this direction only; ConvertBack passes it on to
            // the parser.
            if (value is null)
            {
                return AvaloniaProperty.UnsetValue;
            }

            // f(sample) = factor * sample
            // Parameter is the factor
            parameter ??= 1d;
            double factor = NumericTypeConverter.GetDoubleFromNumeric(parameter, culture);
            // targetType is not consulted, so the result is always a double; value 4 with
            // parameter 2.5 gives 10.
            return NumericTypeConverter.GetDoubleFromNumeric(value, culture) * factor;
        }
        catch
        {
            return AvaloniaProperty.UnsetValue;
        }
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            parameter ??= 1d;
            double factor = NumericTypeConverter.GetDoubleFromNumeric(parameter, culture);
            // A zero factor gives infinity or NaN rather than an exception.
            double sample = NumericTypeConverter.GetDoubleFromNumeric(value, culture) / factor;
            // Value 10 with factor 2.5 gives 4, narrowed to float when that is the target.
            if (targetType == typeof(float))
            {
                return (float)sample;
            }
            if (targetType == typeof(double))
            {
                return sample;
            }

            // Caught just below, so a target other than float or double returns UnsetValue.
            throw new NotSupportedException();
        }
        catch
        {
            return AvaloniaProperty.UnsetValue;
        }
    }
}
