using Eltador.SiteContext.Geocoding;

namespace Eltador.ViewModels.SiteContext;


/// <summary>Reads the parts of a geocoding answer the site-context dialog shows.</summary>
public static class GeocodingResultParser
{
    /// <summary>
    /// The locality line ("postcode city", the city standing for town or village): false when the
    /// address names neither a locality nor a postcode.
    /// </summary>
    public static bool TryGetCityData(GeocodingAddress address, ref string? cityData)
    {
        var locality = address.City ?? address.Town ?? address.Village;
        if (locality is null && address.Postcode is null)
        {
            return false;
        }
        cityData = string.Join(" ", new[] { address.Postcode, locality }.Where(s => !string.IsNullOrEmpty(s)));
        return true;
    }
}
