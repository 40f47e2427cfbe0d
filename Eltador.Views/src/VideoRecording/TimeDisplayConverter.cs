/*
 * Formats a TimeSpan as hours, minutes and seconds text for bindings, and returns UnsetValue for
 * any other input.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.VideoRecording
{
    public sealed class TimeDisplayConverter : MarkupSingletonValueConverter<TimeDisplayConverter>
    {
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is TimeSpan timeSpan)
            {
                // Hours come from the floored total, so they do not wrap at a day: 26 h 5 min 3 s
                // gives "26:05:03".
                return $"{Math.Floor(timeSpan.TotalHours):00}:{timeSpan.Minutes:00}:{timeSpan.Seconds:00}";
            }

            return AvaloniaProperty.UnsetValue;
        }
    }
}
