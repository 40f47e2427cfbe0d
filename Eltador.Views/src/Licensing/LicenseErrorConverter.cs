/*
 * Avalonia value converter that turns a ChaosLicenseError into its enum name followed by its
 * numeric value in parentheses, shared through one static instance.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Eltador.License.Services;

namespace Eltador.Views.Licensing
{
    public class LicenseErrorConverter : IValueConverter
    {
        public static LicenseErrorConverter Instance { get; } = new LicenseErrorConverter();

        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Any other value, null included, becomes an empty string.
            if (value is not ChaosLicenseError state)
            {
                return string.Empty;
            }

            // A member named X whose value is 3 renders as "X (3)".
            return $"{state} ({(int)state})";
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Converting back is not supported, so bindings that use this converter must be
            // one-way.
            throw new NotSupportedException();
        }
    }
}
