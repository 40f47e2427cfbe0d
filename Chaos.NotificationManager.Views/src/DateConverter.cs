/*
 * Shows the converter parameter in place of a date equal to today's local date and passes any
 * other date through unchanged.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace Chaos.NotificationManager
{
    internal class DateConverter : IValueConverter
    {
        public static DateConverter Instance { get; } = new();

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is DateOnly d)
            {
                return d == DateOnly.FromDateTime(DateTimeOffset.Now.Date)
                    ? parameter  // Today
                    : value;  // Unchanged
            }

            // Anything that is not a DateOnly, including null, yields UnsetValue instead of a
            // converted value.
            return Avalonia.AvaloniaProperty.UnsetValue;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
