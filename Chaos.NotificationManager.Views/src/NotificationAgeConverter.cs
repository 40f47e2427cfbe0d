/*
 * Turns a notification's DateTimeOffset into short localized age text for binding. Under two
 * minutes it reads as now, under an hour as whole minutes and under a day as whole hours. Older
 * values are returned unchanged.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace Chaos.NotificationManager;

public class NotificationAgeConverter : IValueConverter
{
    public static NotificationAgeConverter Instance { get; } = new();
    
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Values of any other type give UnsetValue instead of text.
        if (value is not DateTimeOffset dto)
            return AvaloniaProperty.UnsetValue;

        // Local now is converted to an offset value, so this compares instants. A future timestamp
        // gives a negative span and reads as now.
        TimeSpan diff = DateTime.Now - dto;
        if (diff < TimeSpan.FromMinutes(2))
            return LocalisedStringExtension.GetString(LocalisedStringKey.NotificationManagerUserInterface_NotificationDate_Now, culture);
        
        if (diff < TimeSpan.FromHours(1))
            return string.Format(LocalisedStringExtension.GetString(LocalisedStringKey.NotificationManagerUserInterface_NotificationDate_Minutes, culture), (int)diff.TotalMinutes);

        if (diff < TimeSpan.FromDays(1))
        {
            // Truncation picks the key: 90 minutes gives 1 and the singular form, 150 minutes
            // gives 2.
            int hours = (int)diff.TotalHours;

            LocalisedStringKey localisedStringResourceKey = hours == 1
                ? LocalisedStringKey.NotificationManagerUserInterface_NotificationDate_Hour
                : LocalisedStringKey.NotificationManagerUserInterface_NotificationDate_Hours;
            
            return string.Format(LocalisedStringExtension.GetString(localisedStringResourceKey, culture), hours);
        }
        
        return dto;
    }
    
    object IValueConverter.ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
