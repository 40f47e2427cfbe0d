namespace Eltador.SiteContext;

/// <summary>A point on the earth in degrees.</summary>
public readonly partial record struct GeoLocation(decimal Latitude, decimal Longitude);
