/*
 * Draws on one PDFsharp page through a single XGraphics and adds the margin to every coordinate,
 * so callers work from the top left of the content area. Text is split into lines by Layout; each
 * line is measured for width and alignment, and lines are stacked by the line height. MeasureText
 * runs the same layout without drawing, so its size matches what DrawText returns. Images are
 * sized from their pixel dimensions, and colours are parsed from hex strings. PdfDocument disposes
 * the page before saving.
 */
using PdfSharp.Drawing;

namespace Eltador.Export.Pdf;

/// <summary>An <see cref="IPdfPage"/> drawing with PDFsharp's XGraphics; text is broken into lines at spaces.</summary>
internal sealed class PdfPage : IPdfPage, IDisposable
{
    /// <summary>The pixels a unit of an image drawn at its own size: the report's snapshots are rendered at 192 DPI,
    /// twice the 96 DPI of their layout, whose units the page's are.</summary>
    private const double PixelsPerUnit = 2;

    private readonly XGraphics _graphics;
    private readonly double _margin;

    public PdfPage(PdfSharp.Pdf.PdfPage page, double margin)
    {
        _graphics = XGraphics.FromPdfPage(page);
        _margin = margin;
        // The content area is the page less a margin on each side: a 400-point page with a
        // 40-point margin gives 320.
        ContentWidth = page.Width.Point - 2 * margin;
        ContentHeight = page.Height.Point - 2 * margin;
    }

    public double ContentWidth { get; }

    public double ContentHeight { get; }

    public TextSize DrawText(string text, double x, double y, TextStyle? style = null, double? wrapWidth = null, bool wrap = false, TextAlignment alignment = TextAlignment.Left, double lineSpacing = 0)
    {
        style ??= new TextStyle();
        var font = CreateFont(style);
        var lines = Layout(text, font, wrapWidth, wrap);
        // A positive lineSpacing replaces the font's height; zero or a negative value falls back
        // to the font height.
        var lineHeight = lineSpacing > 0 ? lineSpacing : font.GetHeight();
        var brush = new XSolidBrush(ParseColor(style.Color));
        var width = 0.0;

        for (var i = 0; i < lines.Count; i++)
        {
            var lineWidth = _graphics.MeasureString(lines[i], font).Width;
            width = Math.Max(width, lineWidth);
            var lineX = alignment switch
            {
                TextAlignment.Center when wrapWidth != null => x + (wrapWidth.Value - lineWidth) / 2,
                TextAlignment.Right when wrapWidth != null => x + wrapWidth.Value - lineWidth,
                _ => x,
            };
            // TopLeft format makes the y the top of each line; line i sits i line heights below y.
            _graphics.DrawString(lines[i], font, brush, new XPoint(_margin + lineX, _margin + y + i * lineHeight), XStringFormats.TopLeft);
        }

        // The width is the widest line and the height is the line count times the line height.
        // Empty text still yields one empty line and so one line of height.
        return new TextSize(width, lines.Count * lineHeight);
    }

    public TextSize MeasureText(string text, TextStyle? style = null, double? wrapWidth = null, bool wrap = false, TextAlignment alignment = TextAlignment.Left, double lineSpacing = 0)
    {
        style ??= new TextStyle();
        var font = CreateFont(style);
        var lines = Layout(text, font, wrapWidth, wrap);
        var lineHeight = lineSpacing > 0 ? lineSpacing : font.GetHeight();
        var width = lines.Count == 0 ? 0 : lines.Max(l => _graphics.MeasureString(l, font).Width);
        return new TextSize(width, lines.Count * lineHeight);
    }

    public double DrawImage(byte[] image, double x, double y, double width, double? height = null)
    {
        using var stream = new MemoryStream(image);
        using var xImage = XImage.FromStream(stream);
        // Without a height the image keeps its own size at two pixels a unit, scaled down only where it is wider than width.
        var scale = Math.Min(1 / PixelsPerUnit, width / Math.Max(1, xImage.PixelWidth));
        // When a height is passed, the image is stretched to exactly width by height, with no
        // aspect ratio kept.
        var drawnWidth = height == null ? xImage.PixelWidth * scale : width;
        var drawnHeight = height ?? xImage.PixelHeight * scale;
        _graphics.DrawImage(xImage, _margin + x, _margin + y, drawnWidth, drawnHeight);
        return drawnHeight;
    }

    public void DrawRectangle(double x, double y, double width, double height, ShapeStyle style, double? strokeWidth = null)
    {
        var lineWidth = strokeWidth ?? style.StrokeWidth;
        // An outline needs both a stroke colour and a positive width, and a fill needs a fill
        // colour; when neither applies, nothing is drawn.
        var pen = style.StrokeColor != null && lineWidth > 0 ? new XPen(ParseColor(style.StrokeColor), lineWidth) : null;
        var brush = style.FillColor != null ? new XSolidBrush(ParseColor(style.FillColor)) : null;
        var rect = new XRect(_margin + x, _margin + y, width, height);

        if (pen != null && brush != null)
        {
            _graphics.DrawRectangle(pen, brush, rect);
        }
        else if (brush != null)
        {
            _graphics.DrawRectangle(brush, rect);
        }
        else if (pen != null)
        {
            _graphics.DrawRectangle(pen, rect);
        }
    }

    public void DrawLine(double x1, double y1, double x2, double y2, LineStyle style)
    {
        _graphics.DrawLine(new XPen(ParseColor(style.Color), style.Width), _margin + x1, _margin + y1, _margin + x2, _margin + y2);
    }

    public void Dispose() => _graphics.Dispose();

    /// <summary>
    /// The family name is fixed; SystemFontResolver, when installed, maps it by weight alone.
    /// </summary>
    private static XFont CreateFont(TextStyle style) => new("Sans", style.FontSize, style.IsBold ? XFontStyleEx.Bold : XFontStyleEx.Regular);

    /// <summary>Splits the text into lines: at line breaks, and with wrap also where a word would pass wrapWidth.</summary>
    private List<string> Layout(string text, XFont font, double? wrapWidth, bool wrap)
    {
        var lines = new List<string>();
        // Line breaks are normalised to \n before splitting, and empty paragraphs stay as blank
        // lines.
        foreach (var paragraph in text.Replace("\r\n", "\n").Split('\n'))
        {
            // Without wrap or a wrapWidth, each paragraph is one line, however wide it is.
            if (!wrap || wrapWidth == null)
            {
                lines.Add(paragraph);
                continue;
            }

            var line = string.Empty;
            foreach (var word in paragraph.Split(' '))
            {
                var candidate = line.Length == 0 ? word : line + " " + word;
                // Greedy wrapping: words are added while the line fits. The first word of a line
                // is always taken, so a single word wider than wrapWidth stays on its own line and
                // overflows it rather than being split.
                if (line.Length > 0 && _graphics.MeasureString(candidate, font).Width > wrapWidth.Value)
                {
                    lines.Add(line);
                    line = word;
                }
                else
                {
                    line = candidate;
                }
            }

            lines.Add(line);
        }

        return lines;
    }

    private static XColor ParseColor(string color)
    {
        // Six hex digits are read as RRGGBB and made opaque, so "#FF0000" becomes 0xFFFF0000. Any
        // other length is used as an ARGB value as given, so "#80FF0000" is half-transparent red.
        // Convert.ToUInt32 throws on characters that are not hex digits.
        var hex = color.TrimStart('#');
        var argb = Convert.ToUInt32(hex, 16);
        return hex.Length == 6 ? XColor.FromArgb((int)(0xFF000000 | argb)) : XColor.FromArgb((int)argb);
    }
}
