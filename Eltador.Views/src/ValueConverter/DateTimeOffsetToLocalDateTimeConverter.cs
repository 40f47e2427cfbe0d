/*
 * Converts between a DateTimeOffset and the matching wall-clock DateTime in the machine's local
 * time zone. In either direction, input of the wrong type yields UnsetValue.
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

public class DateTimeOffsetToLocalDateTimeConverter : IValueConverter
{
    public static DateTimeOffsetToLocalDateTimeConverter Instance { get; } = new DateTimeOffsetToLocalDateTimeConverter();

    public object Convert(
        object? value,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        if (value is not DateTimeOffset offset)
        {
            return AvaloniaProperty.UnsetValue;
        }

        // LocalDateTime converts the instant to local time. For example, 12:00+00:00 on a machine
        // at UTC+2 becomes 14:00.
        return offset.LocalDateTime;
    }

    public object ConvertBack(
        object? value,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        if (value is not DateTime time)
        {
            return AvaloniaProperty.UnsetValue;
        }

        // Uses the local zone's offset at that particular time, so daylight saving is respected:
        // 14:00 on a summer date in a UTC+1/+2 zone becomes 14:00+02:00.
        return new DateTimeOffset(time, TimeZoneInfo.Local.GetUtcOffset(time));
    }
}
