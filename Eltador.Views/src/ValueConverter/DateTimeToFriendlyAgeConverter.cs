/*
 * Renders a DateTime or DateTimeOffset as a localized relative age: "just now", then minutes,
 * hours, one day, two days or a number of days ago. Once the value is 30 or more days old, it
 * shows the culture's short date instead. The thresholds are checked in rising order, so the first
 * match wins.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Eltador.AvaloniaTheme;
using Avalonia.Media;
using Eltador.Localization;

namespace Eltador.Views.ValueConverter;

public class DateTimeToFriendlyAgeConverter : IValueConverter
{
    public static DateTimeToFriendlyAgeConverter Instance { get; } = new DateTimeToFriendlyAgeConverter();

    public object Convert(object? input, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // Both inputs are normalized to local time so they can be subtracted from DateTime.Now. A
        // DateTime with Unspecified kind is treated as UTC by ToLocalTime.
        DateTime? value = input switch
        {
            DateTimeOffset valueOffset => valueOffset.LocalDateTime,
            DateTime valueDate => valueDate.ToLocalTime(),
            _ => null,
        };

        if (value is null)
        {
            return AvaloniaProperty.UnsetValue;
        }

        // A future value gives a negative difference, which passes the first check and reads as
        // "just now".
        var difference = DateTime.Now - value!.Value;

        if (difference.TotalMinutes < 2)
        {
            return Miscellaneous.Age_JustNow_Name;
        }

        if (difference.TotalMinutes < 120)
        {
            // Covers 2 up to under 120 minutes. Math.Round uses banker's rounding, so 119.6
            // minutes shows as 120.
            return string.Format(Miscellaneous.Age_MinutesAgo_Name, Math.Round(difference.TotalMinutes, 0));
        }

        if (difference.TotalHours < 24)
        {
            // Covers 2 up to under 24 hours. For example, 5.5 hours rounds to the even number 6.
            return string.Format(Miscellaneous.Age_HoursAgo_Name, Math.Round(difference.TotalHours, 0));
        }

        if (difference.TotalDays < 2)
        {
            return Miscellaneous.Age_1DaysAgo_Name;
        }

        if (difference.TotalDays < 3)
        {
            return Miscellaneous.Age_2DaysAgo_Name;
        }

        if (difference.TotalDays < 30)
        {
            // Covers 3 up to under 30 days. For example, 29.6 days shows as 30.
            return string.Format(Miscellaneous.Age_DaysAgo_Name, Math.Round(difference.TotalDays, 0));
        }

        // The "d" format is the current culture's short date pattern.
        return value.Value.ToString("d");
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
