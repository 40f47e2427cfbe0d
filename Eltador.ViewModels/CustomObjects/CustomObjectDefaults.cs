/*
 * Gives one shared instance per object kind. The light edit strategies and the sound editor read
 * these values as each property's default, which SetToDefault restores and CanSetToDefault
 * compares against; a spot light's beam angle, for example, resets to 45.
 */
using Eltador.Cad.CustomObjects;

namespace Eltador.ViewModels.CustomObjects;

/// <summary>The objects the objects window places, and the values a reset goes back to.</summary>
public static class CustomObjectDefaults
{
    public static SphericalLight SphericalLight { get; } = new() { LuminousIntensity = 100, LightSourceRadius = 0.1 };

    public static SpotLight SpotLight { get; } = new() { LuminousIntensity = 100, BeamAngle = 45 };

    public static LinearLight LinearLight { get; } = new() { LuminousIntensity = 100, Length = 1 };

    /// <summary>
    /// Rectangular and disk lights are set by LuminousPower, while the other lights are set by
    /// LuminousIntensity.
    /// </summary>
    public static RectangularLight RectangularLight { get; } = new() { LuminousPower = 1000, Length = 1, Width = 0.5 };

    public static DiskLight DiskLight { get; } = new() { LuminousPower = 1000, LightSourceRadius = 0.25 };

    public static Sound Sound { get; } = new() { Volume = 100, DistanceAtFullVolume = 2, DistanceAtZeroVolume = 20 };
}
