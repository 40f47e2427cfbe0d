/*
 * Clamp forwards to Math.Clamp, so it throws when min is greater than max.
 */
namespace Eltador.ExtensionMethods;

public static class DoubleExtensionMethods
{
    public static double Clamp(this double value, double min, double max) => Math.Clamp(value, min, max);
}
