/*
 * The data a caller builds before XlsxExporter writes it. A workbook holds its worksheets in
 * order, and each worksheet holds cells keyed by (row, column) together with row heights, column
 * widths and pictures, all 1-based. XlsxStyle is an immutable record whose With* methods return
 * changed copies, while XlsxPicture, XlsxWorksheet and XlsxWorkbook change themselves and return
 * the same instance for chaining. Each enum's first member is the default a new style starts with,
 * such as General alignment, Normal weight and no border.
 */
namespace Eltador.Export.Xlsx;

/// <summary>A colour; one byte gives a grey of that level.</summary>
public readonly record struct XlsxColor(byte R, byte G, byte B)
{
    /// <summary>
    /// A single byte gives a grey: XlsxColor(128) is (128, 128, 128).
    /// </summary>
    public XlsxColor(byte gray) : this(gray, gray, gray)
    {
    }
}

/// <summary>
/// The exporter sets bold only for Bold and clears it for Normal.
/// </summary>
public enum XlsxFontWeight
{
    Normal,
    Bold,
}

public enum XlsxHorizontalAlignment
{
    General,
    Left,
    Center,
    Right,
}

/// <summary>
/// Style keeps this nullable: null leaves the cell's vertical alignment at its default, and a value
/// is applied as given.
/// </summary>
public enum XlsxVerticalAlignment
{
    Top,
    Center,
    Bottom,
}

/// <summary>
/// None, the default, makes the exporter skip the border and its colour.
/// </summary>
public enum XlsxBorderStyle
{
    None,
    Thin,
    Medium,
    Thick,
}

/// <summary>A cell's look; each With* returns a changed copy.</summary>
public sealed record XlsxStyle
{
    /// <summary>
    /// Each nullable property left null leaves the matching ClosedXML setting at its default.
    /// </summary>
    public double? FontSize { get; init; }
    public XlsxFontWeight FontWeight { get; init; }
    public XlsxColor? FontColor { get; init; }
    public XlsxHorizontalAlignment HorizontalAlignment { get; init; }
    public XlsxVerticalAlignment? VerticalAlignment { get; init; }
    public bool WrapText { get; init; }
    public XlsxColor? OutlineColor { get; init; }
    public XlsxBorderStyle OutlineStyle { get; init; }
    public XlsxColor? BackgroundColor { get; init; }
    public string? NumberFormat { get; init; }

    /// <summary>
    /// A with expression copies the record, so one base style can be shared and varied without
    /// changing it.
    /// </summary>
    public XlsxStyle WithFontSize(double size) => this with { FontSize = size };
    public XlsxStyle WithFontWeight(XlsxFontWeight weight) => this with { FontWeight = weight };
    public XlsxStyle WithFontColor(XlsxColor color) => this with { FontColor = color };
    public XlsxStyle WithHorizontalAlignment(XlsxHorizontalAlignment alignment) => this with { HorizontalAlignment = alignment };
    public XlsxStyle WithVerticalAlignment(XlsxVerticalAlignment alignment) => this with { VerticalAlignment = alignment };
    public XlsxStyle WithWrapText(bool wrap = true) => this with { WrapText = wrap };
    public XlsxStyle WithOutlineColor(XlsxColor color) => this with { OutlineColor = color };
    public XlsxStyle WithOutlineStyle(XlsxBorderStyle style) => this with { OutlineStyle = style };
    public XlsxStyle WithBackgroundColor(XlsxColor color) => this with { BackgroundColor = color };
    public XlsxStyle WithNumberFormat(string format) => this with { NumberFormat = format };
}

/// <summary>A picture placed at a cell (1-based), offset and sized in pixels.</summary>
public sealed class XlsxPicture(string name)
{
    public string Name { get; } = name;
    /// <summary>
    /// Data starts empty, and Row and Column start at 1, so an unplaced picture sits at cell A1.
    /// </summary>
    public byte[] Data { get; private set; } = [];
    public int Row { get; private set; } = 1;
    public int Column { get; private set; } = 1;
    public int OffsetX { get; private set; }
    public int OffsetY { get; private set; }
    /// <summary>
    /// Null width or height keeps the picture's own size; the exporter resizes only when both are
    /// set.
    /// </summary>
    public int? Width { get; private set; }
    public int? Height { get; private set; }

    /// <summary>
    /// These methods change this instance, so a picture added twice, or added to two sheets, is the
    /// same object in both places.
    /// </summary>
    public XlsxPicture WithData(byte[] data) { Data = data; return this; }
    public XlsxPicture WithCell(int row, int column) { Row = row; Column = column; return this; }
    public XlsxPicture WithOffset(int x, int y) { OffsetX = x; OffsetY = y; return this; }
    public XlsxPicture WithSize(int width, int height) { Width = width; Height = height; return this; }
}

/// <summary>One cell's value and style.</summary>
public sealed record XlsxCell(int Row, int Column, object? Value, XlsxStyle? Style);

/// <summary>A worksheet: cells, row heights and column widths (1-based), pictures.</summary>
public sealed class XlsxWorksheet(string name)
{
    public string Name { get; } = name;
    /// <summary>
    /// Keyed by position: WithCell at an existing row and column replaces the earlier cell.
    /// </summary>
    public Dictionary<(int Row, int Column), XlsxCell> Cells { get; } = new();
    public Dictionary<int, double> RowHeights { get; } = new();
    public Dictionary<int, double> ColumnWidths { get; } = new();
    /// <summary>
    /// Pictures are kept in the order they are added, and duplicates are not filtered.
    /// </summary>
    public List<XlsxPicture> Pictures { get; } = new();

    public XlsxWorksheet WithCell(int row, int column, object? value, XlsxStyle? style = null)
    {
        Cells[(row, column)] = new XlsxCell(row, column, value, style);
        return this;
    }

    public XlsxWorksheet WithRow(int row, double height)
    {
        RowHeights[row] = height;
        return this;
    }

    public XlsxWorksheet WithColumn(int column, double width)
    {
        ColumnWidths[column] = width;
        return this;
    }

    public XlsxWorksheet WithPicture(XlsxPicture picture)
    {
        Pictures.Add(picture);
        return this;
    }
}

/// <summary>A workbook: its properties and worksheets in order.</summary>
public sealed class XlsxWorkbook
{
    public string? Title { get; private set; }
    public string? Subject { get; private set; }
    public string? Author { get; private set; }
    /// <summary>
    /// The list order is the order of the sheets in the written file.
    /// </summary>
    public List<XlsxWorksheet> Worksheets { get; } = new();

    public XlsxWorkbook WithTitle(string? title) { Title = title; return this; }
    public XlsxWorkbook WithSubject(string? subject) { Subject = subject; return this; }
    public XlsxWorkbook WithAuthor(string? author) { Author = author; return this; }
    public XlsxWorkbook WithWorksheet(XlsxWorksheet worksheet) { Worksheets.Add(worksheet); return this; }
}

public interface IXlsxExporter
{
    Task ExportAsync(XlsxWorkbook workbook, string path, CancellationToken cancellationToken);
}
