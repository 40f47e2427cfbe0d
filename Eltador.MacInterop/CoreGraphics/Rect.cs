namespace Eltador.MacInterop.CoreGraphics;

/// <summary>A Core Graphics rectangle (CGRect): origin and size, in points.</summary>
public readonly record struct Rect(double X, double Y, double Width, double Height);
