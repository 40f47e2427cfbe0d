using Eltador.SiteContext;

namespace Eltador.ViewModels.SiteContext;

/// <summary>A place a location search found, as the suggestion list shows it.</summary>
public partial class AddressSuggestionViewModel(GeoLocationAddress geoLocationAddress)
{
    public GeoLocationAddress GeoLocationAddress { get; } = geoLocationAddress;

    public string DisplayName => GeoLocationAddress.Address?.ToString() is { Length: > 0 } address
        ? address
        : FormattableString.Invariant($"{GeoLocationAddress.GeoLocation.Latitude:F3}, {GeoLocationAddress.GeoLocation.Longitude:F3}");
}
