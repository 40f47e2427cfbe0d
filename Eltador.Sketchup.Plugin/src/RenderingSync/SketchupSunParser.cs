/*
 * Converts SketchUp sun settings into a sun position. An environment with a linked sun gives an
 * explicit azimuth and altitude, and otherwise shadow info gives a geolocation and an offset local
 * time. Pages honour their own use flags. Models try the current environment and then fall back to
 * the model's shadow info.
 */
using System;

using Eltador.Cad.Views;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync
{
    public class SketchupSunParser : ISketchupSunParser
    {
        public SunPosition? ParseSunPosition(IPage page)
        {
            // The environment wins only when the page uses it and its sun is linked. Otherwise the
            // shadow info is used, but only if the page enables it.
            if (page.UseEnvironment && page.Environment is { LinkedSun: true })
                return ParseSunPosition(page.Environment);

            if (!page.UseShadowInfo)
                return null;

            return ParseSunPosition(page.ShadowInfo);
        }

        public SunPosition? ParseSunPosition(IModel model)
        {
            var environment = model.Environments?.Current;

            if (environment is { LinkedSun: true })
                return ParseSunPosition(environment);

            return ParseSunPosition(model.ShadowInfo);
        }

        internal static PlaceAndTimeSunPosition? ParseSunPosition(IShadowInfo? shadowInfo)
        {
            if (shadowInfo is null)
                return null;

            var localTime = shadowInfo.ShadowTime;
            // The offset is given in hours and rounded to whole minutes, so 5.5 becomes 330.
            var totalMinutes = (int)Math.Round(shadowInfo.TimeZoneOffset * 60);
            var timeSpan = new TimeSpan(0, totalMinutes, 0);

            // DateTimeOffset rejects offsets above 14 hours, so the same instant is re-expressed a
            // day earlier. For example, 10:00 at +15h becomes 10:00 the previous day at −9h.
            if (timeSpan.TotalHours > 14)
            {
                localTime = localTime.Subtract(TimeSpan.FromDays(1));
                timeSpan = timeSpan.Add(TimeSpan.FromHours(-24));
            }

            return new PlaceAndTimeSunPosition
            {
                GeoLocation = shadowInfo.GetGeoLocation(),
                LocalTime = new DateTimeOffset(localTime, timeSpan)
            };
        }

        internal static ExplicitSunPosition ParseSunPosition(IEnvironment environment)
        {
            var linkedSunPosition = environment.LinkedSunPosition;
            var rotation = Calculator.DegreeToRadian(environment.Rotation);
            // SketchUp expects its sun direction from the north instead of the east:
            // Rotate North -90 degree to West.
            var angleShift = Calculator.DegreeToRadian(-90);
            // x is a fraction of a full turn. With x = 0.25 and rotation 0, this gives π/2 − π/2 =
            // 0 before normalizing.
            var azimuth = linkedSunPosition.x * Math.PI * 2 - rotation + angleShift;

            azimuth = Calculator.NormalizeRadian(azimuth);

            // y is a fraction of a quarter turn, so y = 1 gives an altitude of π/2.
            var altitude = linkedSunPosition.y * Math.PI * 0.5;

            return new ExplicitSunPosition
            {
                Azimuth = azimuth,
                Altitude = altitude
            };
        }
    }
}
