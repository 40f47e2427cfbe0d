namespace Eltador.Export.Pdf;

public interface IPdfDocumentFactory
{
    IPdfDocument CreateDocument();
}

/// <summary>A PDF being written: its properties and pages.</summary>
public interface IPdfDocument
{
    string? Title { get; set; }

    string? Subject { get; set; }

    string? Creator { get; set; }

    /// <summary>Adds a page of the given size in points (the default page when null); with margins,
    /// drawing coordinates start inside them.</summary>
    IPdfPage AddPage(double? width, double? height, bool withMargins);

    void SaveToFile(string path);
}

/// <summary>A page; coordinates in points from the top left of its content area.</summary>
public interface IPdfPage
{
    double ContentWidth { get; }

    double ContentHeight { get; }

    /// <summary>Draws text from (x, y). Within wrapWidth it is aligned, and with wrap broken into lines
    /// (lineSpacing is the line height then, the font's own when 0). Returns the size it took.</summary>
    TextSize DrawText(string text, double x, double y, TextStyle? style = null, double? wrapWidth = null, bool wrap = false, TextAlignment alignment = TextAlignment.Left, double lineSpacing = 0);

    TextSize MeasureText(string text, TextStyle? style = null, double? wrapWidth = null, bool wrap = false, TextAlignment alignment = TextAlignment.Left, double lineSpacing = 0);

    /// <summary>Draws a PNG or JPEG image; without a height it is drawn at its own size (two pixels a
    /// unit, as the report's snapshots are rendered), scaled down to width where wider. Returns the height drawn.</summary>
    double DrawImage(byte[] image, double x, double y, double width, double? height = null);

    void DrawRectangle(double x, double y, double width, double height, ShapeStyle style, double? strokeWidth = null);

    void DrawLine(double x1, double y1, double x2, double y2, LineStyle style);
}
