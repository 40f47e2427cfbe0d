/*
 * Adds an optional road, house number and postcode, set only through initializers; ToString leaves
 * them out.
 */
namespace Eltador.SiteContext.Geocoding;

public sealed partial record GeocodingAddress
{
    public string? Road { get; init; }

    public string? Housenumber { get; init; }

    public string? Postcode { get; init; }
}
