namespace Eltador.SiteContext;

/// <summary>A point on the earth in degrees.</summary>
public readonly record struct GeoLocation(decimal Latitude, decimal Longitude);
