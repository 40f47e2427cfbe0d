/*
 * Turns a page's or a model's shadow settings into a sun position made of local time with UTC
 * offset plus geolocation. A page yields null when its own flag for using shadow info is off; both
 * public overloads end in the internal static method, which also yields null when no shadow
 * settings exist.
 */
using System;
using Eltador.Cad.Views;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync;

public class SketchupSunParser : ISketchupSunParser
{
    /// <summary>
    /// Parse the sun position from the description. Do not use the selected shadow, as the selected page can be different from what SketchUp displays at the moment, e.g. when using several time shots quickly.
    /// </summary>
    public SunPosition? ParseSunPosition(IPage page)
    {
        if (!page.UseShadowInfo)
            return null;
        return ParseSunPosition(page.ShadowInfo);
    }

    public SunPosition? ParseSunPosition(IModel model)
    {
        return ParseSunPosition(model.ShadowInfo);
    }

    internal static PlaceAndTimeSunPosition? ParseSunPosition(IShadowInfo shadowInfo)
    {
        // The model has no shadow settings
        if (shadowInfo == null)
            return null;

        var time = shadowInfo.ShadowTime;
        // Gets normalized offset and ignores seconds. Some PCs are using one second offset to solve the sun position.
        var timeZoneOffset = (int)Math.Round(shadowInfo.TimeZoneOffset * 60);
        var timeZoneTimeSpan = new TimeSpan(0, timeZoneOffset, 0);
        // Hack: Fix "Time zone shift causes Eltador to skip one calendar day" in Google's SketchUp. This occurs when exceeding the maximum UTC offset. Note: Sometimes the model is rendered a day earlier.
        if (timeZoneTimeSpan.TotalHours > 14)
        {
            // Example: a 15-hour offset becomes -9 hours with the time moved back one day, so the
            // UTC instant stays the same while DateTimeOffset's ±14-hour limit holds.
            time -= TimeSpan.FromDays(1);
            timeZoneTimeSpan = timeZoneTimeSpan.Add(TimeSpan.FromHours(-24));
        }
        var dateTimeOffset = new DateTimeOffset(time, timeZoneTimeSpan);

        var geoLocation = shadowInfo.GetGeoLocation();

        return new PlaceAndTimeSunPosition
        {
            GeoLocation = geoLocation,
            LocalTime = dateTimeOffset,
        };
    }
}
