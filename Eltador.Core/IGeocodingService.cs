/*
 * Declares a place search by free text, which the given token can cancel.
 */
namespace Eltador.SiteContext.Geocoding;

/// <summary>Finds places by name.</summary>
public partial interface IGeocodingService
{
    Task<IReadOnlyList<GeoLocationAddress>> SearchAsync(string query, CancellationToken cancellationToken);
}
