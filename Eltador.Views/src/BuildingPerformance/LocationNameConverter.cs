/*
 * Turns a GeoLocationAddress into a short Avalonia display label. The label is the first non-empty
 * place name, or else the coordinates. Any other value, or an address-less location, yields null,
 * and ConvertBack is not supported.
 */
using Avalonia.Data.Converters;
using Eltador.SiteContext.Geocoding;
using Eltador.SiteContext;
using System;
using System.Globalization;
using System.Linq;

namespace Eltador.Views.BuildingPerformance;

public class LocationNameConverter : IValueConverter
{
    public static LocationNameConverter Instance { get; } = new LocationNameConverter();

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not GeoLocationAddress loc)
            return null;

        var address = loc.Address;

        if (address != null)
        {
            // Use city, town or village if available, otherwise fall back to country before coordinates.
            var txt = new[] { address.City, address.Town, address.Village, address.Country }.FirstOrDefault(_ => !string.IsNullOrEmpty(_));
            if (txt != null && txt.Length > 12)
            {
                // Longer names keep their first 12 characters plus "...", so a 20-character name
                // becomes 15 characters.
                txt = txt[0..12] + "...";
            }
            // Coordinates are used only when the address exists but all four name fields are
            // empty.
            var display = txt ?? $"{ReplaceCommaWithDot(loc.GeoLocation.Latitude)}, {ReplaceCommaWithDot(loc.GeoLocation.Longitude)}";

            return display;
        }

        return null;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    public static string ReplaceCommaWithDot(decimal input)
    {
        // The invariant culture with F3 gives three decimals with a dot, so 52.52 becomes
        // "52.520".
        return input.ToString("F3", CultureInfo.InvariantCulture).Replace(',', '.');
    }
}
