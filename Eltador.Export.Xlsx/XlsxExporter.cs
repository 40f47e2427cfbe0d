/*
 * Builds a ClosedXML workbook on the thread pool from an XlsxWorkbook and saves it to the path.
 * The properties are copied first. Then, for each worksheet in order, the code adds the sheet,
 * sets column widths and row heights, writes cell values with their styles, and places the
 * pictures. Cancellation is checked before each worksheet and passed to Task.Run, which skips the
 * work when the token is already cancelled; the token is not checked once the last sheet has
 * started or during the save.
 */
using ClosedXML.Excel;

namespace Eltador.Export.Xlsx;

/// <summary>Writes an <see cref="XlsxWorkbook"/> to a file with ClosedXML.</summary>
public class XlsxExporter : IXlsxExporter
{
    public Task ExportAsync(XlsxWorkbook workbook, string path, CancellationToken cancellationToken)
    {
        return Task.Run(() =>
        {
            using var book = new XLWorkbook();
            book.Properties.Title = workbook.Title;
            book.Properties.Subject = workbook.Subject;
            book.Properties.Author = workbook.Author;

            foreach (var sheet in workbook.Worksheets)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Names longer than 31 characters are cut to their first 31, the sheet-name limit
                // of the xlsx format.
                var worksheet = book.Worksheets.Add(sheet.Name.Length > 31 ? sheet.Name[..31] : sheet.Name);

                foreach (var (column, width) in sheet.ColumnWidths)
                {
                    worksheet.Column(column).Width = width;
                }

                foreach (var (row, height) in sheet.RowHeights)
                {
                    worksheet.Row(row).Height = height;
                }

                // Each cell is placed by its own Row and Column, so the dictionary's order does
                // not matter.
                foreach (var cell in sheet.Cells.Values)
                {
                    var target = worksheet.Cell(cell.Row, cell.Column);
                    target.Value = ToCellValue(cell.Value);
                    if (cell.Style != null)
                    {
                        // A cell without a style keeps ClosedXML's default look.
                        ApplyStyle(target.Style, cell.Style);
                    }
                }

                foreach (var picture in sheet.Pictures)
                {
                    using var stream = new MemoryStream(picture.Data);
                    // A picture is anchored at the top left of its cell and moved by the pixel
                    // offset. It is resized only when both its width and height are set, and
                    // otherwise keeps its own size.
                    var added = worksheet.AddPicture(stream, picture.Name).MoveTo(worksheet.Cell(picture.Row, picture.Column), picture.OffsetX, picture.OffsetY);
                    if (picture.Width != null && picture.Height != null)
                    {
                        added.WithSize(picture.Width.Value, picture.Height.Value);
                    }
                }
            }

            book.SaveAs(path);
        }, cancellationToken);
    }

    /// <summary>
    /// All numeric types become double, the only number type the cell value stores, so a long
    /// beyond 2^53 loses precision. Strings, bools and DateTimes keep their type, null leaves the
    /// cell blank, and anything else is written as its ToString text.
    /// </summary>
    private static XLCellValue ToCellValue(object? value) => value switch
    {
        null => Blank.Value,
        string s => s,
        bool b => b,
        DateTime d => d,
        int or long or short or byte or uint or ulong or float or double or decimal => Convert.ToDouble(value),
        _ => value.ToString(),
    };

    private static void ApplyStyle(IXLStyle target, XlsxStyle style)
    {
        if (style.FontSize != null)
        {
            target.Font.FontSize = style.FontSize.Value;
        }

        // Bold is always set, so a style with Normal weight clears bold instead of leaving it as
        // it was.
        target.Font.Bold = style.FontWeight == XlsxFontWeight.Bold;
        if (style.FontColor is { } fontColor)
        {
            target.Font.FontColor = ToColor(fontColor);
        }

        // Horizontal alignment is always written; General, the default, maps to ClosedXML's
        // General.
        target.Alignment.Horizontal = style.HorizontalAlignment switch
        {
            XlsxHorizontalAlignment.Left => XLAlignmentHorizontalValues.Left,
            XlsxHorizontalAlignment.Center => XLAlignmentHorizontalValues.Center,
            XlsxHorizontalAlignment.Right => XLAlignmentHorizontalValues.Right,
            _ => XLAlignmentHorizontalValues.General,
        };
        // Vertical alignment is written only when the style gives one; Bottom maps to Bottom
        // through the fallback arm.
        if (style.VerticalAlignment is { } vertical)
        {
            target.Alignment.Vertical = vertical switch
            {
                XlsxVerticalAlignment.Top => XLAlignmentVerticalValues.Top,
                XlsxVerticalAlignment.Center => XLAlignmentVerticalValues.Center,
                _ => XLAlignmentVerticalValues.Bottom,
            };
        }

        target.Alignment.WrapText = style.WrapText;
        // With None no border is touched at all, and the outline colour is ignored too.
        if (style.OutlineStyle != XlsxBorderStyle.None)
        {
            target.Border.OutsideBorder = style.OutlineStyle switch
            {
                XlsxBorderStyle.Medium => XLBorderStyleValues.Medium,
                XlsxBorderStyle.Thick => XLBorderStyleValues.Thick,
                _ => XLBorderStyleValues.Thin,
            };
            if (style.OutlineColor is { } outlineColor)
            {
                target.Border.OutsideBorderColor = ToColor(outlineColor);
            }
        }

        if (style.BackgroundColor is { } background)
        {
            target.Fill.BackgroundColor = ToColor(background);
        }

        if (style.NumberFormat != null)
        {
            target.NumberFormat.Format = style.NumberFormat;
        }
    }

    /// <summary>
    /// Only red, green and blue are carried over.
    /// </summary>
    private static XLColor ToColor(XlsxColor color) => XLColor.FromArgb(color.R, color.G, color.B);
}
