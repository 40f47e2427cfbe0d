/*
 * Converts angles between radians and degrees through Calculator, using RadianToDegree in Convert
 * and DegreeToRadian in ConvertBack. The overload is chosen from the runtime type of the value,
 * while targetType and parameter are ignored.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Eltador.AvaloniaTheme;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Eltador.UnitConversion;

namespace Eltador.Views.ValueConverter;

/// <summary>
/// Keeps the numeric type of the input; other types, including null, give UnsetValue.
/// </summary>
[SuppressMessage("ReSharper", "UnusedType.Global")]
public class RadToDegreeConverter : IValueConverter
{
    /// <summary>
    /// Single shared instance for bindings to reference.
    /// </summary>
    public static RadToDegreeConverter Instance = new ();

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        switch (value)
        {
            // Only float and double match; an int or decimal falls through to UnsetValue.
            case float floatValue:
                return Calculator.RadianToDegree(floatValue);

            case double doubleValue:
                return Calculator.RadianToDegree(doubleValue);

            default:
                return AvaloniaProperty.UnsetValue;
        }
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Mirrors Convert, so a float stays float and a double stays double on the way back.
        switch (value)
        {
            case float floatValue:
                return Calculator.DegreeToRadian(floatValue);

            case double doubleValue:
                return Calculator.DegreeToRadian(doubleValue);

            default:
                return AvaloniaProperty.UnsetValue;
        }
    }
}
