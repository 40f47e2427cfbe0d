using Eltador.Cad.Views;

namespace Eltador.Cad.SiteLocations;

/// <summary>Where the model lies: its place on earth and its lowest elevation in metres (none when not georeferenced).</summary>
public record SiteLocation
{
    public GeoLocation? GeoLocation { get; init; }
    public double Elevation { get; init; }
}
