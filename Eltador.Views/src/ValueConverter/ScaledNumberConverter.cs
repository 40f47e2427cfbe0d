/*
 * Formats doubles for display with a k, M, G or T suffix and parses such text back. An optional
 * parameter scales the number, and a multi-value variant takes the number and the scale as two
 * bound values. Convert tries the largest factor first and stops at the first one the magnitude
 * reaches. ConvertBack tries the suffixes in the same order and falls back to a bare number.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Eltador.Views.ValueConverter;

/// <summary>
/// Converts a double to a pretty string representation by adding a suffix for SI prefixes (K, M, G, T) and appropriately scaling the number.
/// </summary>
public class ScaledNumberConverter : IValueConverter
{
    private const string DefaultStringFormat = "F0";
    private const string TerraStringSuffix = "T";
    private const string GigaStringSuffix = "G";
    private const string MegaStringSuffix = "M";
    private const string KiloStringSuffix = "k";

    private const double DefaultScaleFactor = 1.0;
    /// <summary>
    /// The last operand is a double, so the final step, which exceeds int.MaxValue, is computed in
    /// floating point. The earlier int products stop at one billion.
    /// </summary>
    private const double TerraScaleFactor = 1000 * 1000 * 1000 * 1000.0;
    private const double GigaScaleFactor = 1000 * 1000 * 1000.0;
    private const double MegaScaleFactor = 1000 * 1000.0;
    private const double KiloScaleFactor = 1000.0;

    public static ScaledNumberConverter Instance { get; } = new();

    private struct ConvertData
    {
        public double number;
        public CultureInfo culture;
    }

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        ConvertData data;
        data.culture = culture;
        if (value is double number)
        {
            data.number = number;
        }
        else
        {
            // Anything that is not a boxed double, including null or an int, is returned unchanged
            // and unformatted.
            return value!;
        }

        // Apply scaling if parameter is set
        if (parameter is double scale)
        {
            // Scaling happens before a suffix is chosen, so 1234.567 with a parameter of 1000
            // becomes 1234567 and formats as "1M".
            data.number *= scale;
        }

        if (TrySetStringResult(TerraScaleFactor, TerraStringSuffix, out var result, ref data)
            || TrySetStringResult(GigaScaleFactor, GigaStringSuffix, out result, ref data)
            || TrySetStringResult(MegaScaleFactor, MegaStringSuffix, out result, ref data)
            || TrySetStringResult(KiloScaleFactor, KiloStringSuffix, out result, ref data))
        {
            return result!;
        }

        // The threshold test uses the unrounded value, so 999.6 prints as "1000" with no suffix.
        return data.number.ToString(DefaultStringFormat, data.culture);
    }

    private static bool TrySetStringResult(double scale, string suffix, out string? result, ref ConvertData data)
    {
        // Math.Abs lets negatives get suffixes too, so -4200 becomes "-4k".
        if (Math.Abs(data.number) >= scale)
        {
            var resultNumber = data.number / scale;
            // Values are rounded to whole numbers after dividing, so 999999 gives 999.999 and
            // prints as "1000k".
            result = $"{resultNumber.ToString(DefaultStringFormat, data.culture)}{suffix}";
            return true;
        }
        else
        {
            result = null;
            return false;
        }
    }

    private struct ConvertBackData
    {
        public string? text;
        public CultureInfo culture;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        ConvertBackData data;
        data.culture = culture;
        data.text = value as string;
        if (data.text == null)
        {
            // Non-string input, null included, is passed back untouched.
            return value;
        }
        
        // The plain-number pass comes last so that suffixed text is read with its factor. Suffixes
        // match case-insensitively, so "2m" parses as 2000000, and the decimal separator follows
        // the given culture.
        if (TrySetDoubleResult(TerraScaleFactor, TerraStringSuffix, out var result, ref data)
            || TrySetDoubleResult(GigaScaleFactor, GigaStringSuffix, out result, ref data)
            || TrySetDoubleResult(MegaScaleFactor, MegaStringSuffix, out result, ref data)
            || TrySetDoubleResult(KiloScaleFactor, KiloStringSuffix, out result, ref data)
            || TrySetDoubleResult(DefaultScaleFactor, string.Empty, out result, ref data))
        {
            return result;
        }

        // Text that fails every pass, such as "abc" or "5x", yields null.
        return null;
    }

    private static bool TrySetDoubleResult(double scale, string suffix, out double result, ref ConvertBackData data)
    {
        if (data.text!.EndsWith(suffix, StringComparison.OrdinalIgnoreCase)
            && double.TryParse(data.text.Substring(0, data.text.Length - suffix.Length),
                data.culture, out var number))
        {
            // The number before the suffix is multiplied back, so "2.5k" becomes 2500. Precision
            // lost to rounding in Convert is not recovered.
            result = number * scale;
            return true;
        }
        else
        {
            result = double.NaN;
            return false;
        }
    }
}

public class ScaledNumberMultiConverter : IMultiValueConverter
{
    public static ScaledNumberMultiConverter Instance { get; } = new();

    public object? Convert(System.Collections.Generic.IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        // Expects at least two values: the number first and the scale second, which is passed on
        // as the single converter's parameter.
        return ScaledNumberConverter.Instance.Convert(values[0], targetType, values[1], culture);
    }
}
