using System.Globalization;

namespace Eltador.SiteContext;

public readonly partial record struct GeoLocation
{
    /// <summary>"lat, lon" in degrees with six decimals, as the site-context dialog shows it.</summary>
    public override string ToString() =>
        string.Create(CultureInfo.InvariantCulture, $"{Latitude:F6}, {Longitude:F6}");
}
