/*
 * Converts lengths between inches (the CAD host's internal unit) and meters.
 */
namespace Eltador.UnitConversion;

public static class LengthUnitConverter
{
    private const double MetersPerInch = 0.0254;

    public static double InchToMeter(double inches) => inches * MetersPerInch;

    public static double MeterToInch(double meters) => meters / MetersPerInch;
}
