/*
 * Event data for a snooze that carries a readable due time built in the product's culture, either
 * the short time one hour from now or the localised word for tomorrow.
 */
namespace Chaos.NotificationManager;

using System;
using Avalonia.Interactivity;

public partial class SnoozedEventArgs : RoutedEventArgs
{
    public string DueTimeDescription { get; }

    public static SnoozedEventArgs GetOneHourSnoozeEvent(Product product)
    {
        var dt = DateTimeOffset.Now;
        dt = dt.AddHours(1);
        // "t" is the culture's short time pattern; e.g. snoozing at 13:05 gives 14:05 in a 24-hour
        // culture.
        return new SnoozedEventArgs(dt.ToString("t", product.Culture));
    }

    public static SnoozedEventArgs GetTomorrowSnoozeEvent(Product product)
    {
        return new SnoozedEventArgs(LocalisedStringExtension.GetString(LocalisedStringKey.tomorrow, product.Culture));
    }
}
