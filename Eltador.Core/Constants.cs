namespace Eltador;

/// <summary>Names of the host programs the product works with.</summary>
public static class Constants
{
    public static class Sketchup
    {
        public const string BrandName = "SketchUp";
    }
}
