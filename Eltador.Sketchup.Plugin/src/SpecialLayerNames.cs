namespace Eltador.Sketchup.Plugin
{
    /// <summary>
    /// Collection of special layer names that are unique to SketchUp.
    /// It would be better to make the entirety of the corresponding layer
    /// type a CAD-specific concern, but since that would mean too much
    /// refactoring in the main code some of them remain handled in the common code.
    /// </summary>
    public static class SpecialLayerNames
    {
        /// <summary>
        /// The layer to put the terrain geometry in.
        /// Unfortunately Sketchup doesn't have a similar concept, so
        /// we use the usual layer instead.
        /// </summary>
        public const string GeoLocationTerrain = "Location Terrain";
        /// <summary>
        /// The layer to put the snapshot image in.
        /// Unfortunately Sketchup doesn't have a similar concept, so
        /// we use the usual layer instead.
        /// </summary>
        public const string GeoLocationSnapshot = "Location Snapshot";
    }
}
