namespace Eltador.SiteContext.Geocoding;

/// <summary>The named parts of a place a geocoding service answers with; any may be missing.</summary>
public sealed partial record GeocodingAddress(string? City, string? Town, string? Village, string? Country)
{
    public override string ToString() => string.Join(", ", new[] { City ?? Town ?? Village, Country }.Where(s => !string.IsNullOrEmpty(s)));
}
