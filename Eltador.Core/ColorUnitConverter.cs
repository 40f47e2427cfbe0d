namespace Eltador.UnitConversion;

public static class ColorUnitConverter
{
    /// <summary>A colour channel from 0–1 to 0–255, rounded and clamped.</summary>
    public static byte LinearDoubleToRgbByte(double value) => (byte)Math.Round(Math.Clamp(value, 0, 1) * 255);
}
