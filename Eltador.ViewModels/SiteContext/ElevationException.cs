namespace Eltador.ViewModels.SiteContext;

/// <summary>The place has no elevation data, so the terrain cannot be imported.</summary>
public class ElevationException(string message) : Exception(message);
