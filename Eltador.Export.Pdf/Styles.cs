namespace Eltador.Export.Pdf;

/// <summary>How text is drawn: size in points, weight and colour ("#RRGGBB").</summary>
public record TextStyle
{
    public double FontSize { get; init; } = 10;

    public bool IsBold { get; init; }

    public string Color { get; init; } = "#000000";
}

/// <summary>How a rectangle is drawn: outline colour and width, fill colour ("#RRGGBB").</summary>
public record ShapeStyle
{
    public string? StrokeColor { get; init; }

    public double StrokeWidth { get; init; } = 1;

    public string? FillColor { get; init; }
}

/// <summary>How a line is drawn.</summary>
public record LineStyle
{
    public string Color { get; init; } = "#000000";

    public double Width { get; init; } = 1;
}

public enum TextAlignment
{
    Left,
    Center,
    Right,
}

/// <summary>The size text takes on a page, in points.</summary>
public readonly record struct TextSize(double Width, double Height);
