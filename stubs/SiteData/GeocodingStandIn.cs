// Stand-in for the geocoding service (outside): answers from the small place list. A name is found
// by the place's city, country, postcode, streets or landmarks; the answer is the place's centre,
// or the street or landmark's computed position in the place's street grid.
using Eltador.SiteContext;
using Eltador.SiteContext.Geocoding;

namespace Eltador.GeoServices.StandIn;

public sealed class GeocodingStandIn : IGeocodingService
{
    public Task<IReadOnlyList<GeoLocationAddress>> SearchAsync(string query, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var words = query.Split([' ', ','], StringSplitOptions.RemoveEmptyEntries);
        var results = new List<GeoLocationAddress>();
        foreach (var place in Places.All)
        {
            bool Matches(string text) => words.All(w => text.Contains(w, StringComparison.CurrentCultureIgnoreCase));
            var placeText = $"{place.City} {place.Country} {place.Postcode}";
            if (Matches(placeText))
            {
                results.Add(new GeoLocationAddress(place.Centre, Address(place, null)));
            }
            for (var i = 0; i < place.Roads.Length; i++)
            {
                if (words.Any(w => place.Roads[i].Contains(w, StringComparison.CurrentCultureIgnoreCase)) && Matches($"{place.Roads[i]} {placeText}"))
                {
                    results.Add(new GeoLocationAddress(SiteGrid.ToGeoLocation(place.Centre, SiteGrid.RoadMidpoint(i)), Address(place, place.Roads[i])));
                }
            }
            for (var i = 0; i < place.Landmarks.Length; i++)
            {
                if (words.Any(w => place.Landmarks[i].Contains(w, StringComparison.CurrentCultureIgnoreCase)) && Matches($"{place.Landmarks[i]} {placeText}"))
                {
                    results.Add(new GeoLocationAddress(SiteGrid.ToGeoLocation(place.Centre, SiteGrid.LandmarkPosition(i)), Address(place, null)));
                }
            }
        }
        return Task.FromResult<IReadOnlyList<GeoLocationAddress>>(results.Take(8).ToList());
    }

    private static GeocodingAddress Address(Place place, string? road) =>
        new(place.City, null, null, place.Country) { Road = road, Postcode = place.Postcode };
}
