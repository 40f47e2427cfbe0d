/*
 * Normalizes int, float, double or numeric text to double for the value converters. Anything else,
 * including null, long, decimal or unparseable text, throws NotSupportedException.
 */
using System;
using System.Globalization;

namespace Eltador.Views.ValueConverter;

public static class NumericTypeConverter
{
    public static double GetDoubleFromNumeric(object? o, CultureInfo cultureInfo)
    {
        switch (o)
        {
            case int value:
                return value;
            case float value:
                return value;
            case double value:
                return value;
            // The number is parsed with the given culture, so "1,5" is 1.5 under a comma-decimal
            // culture.
            case string text when double.TryParse(text, NumberStyles.Float, cultureInfo, out double value):
                return value;
            default:
                throw new NotSupportedException();
        }
    }
}
