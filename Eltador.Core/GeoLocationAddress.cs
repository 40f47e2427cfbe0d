using Eltador.SiteContext.Geocoding;

namespace Eltador.SiteContext;

/// <summary>A place: its coordinates and, where known, its address.</summary>
public sealed record GeoLocationAddress(GeoLocation GeoLocation, GeocodingAddress? Address);
