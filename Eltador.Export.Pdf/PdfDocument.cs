/*
 * Wraps a PDFsharp document. AddPage sizes each page in points, 400 by 680 when no size is given,
 * and hands the page a 40-point margin or none. Every page wrapper is kept so that SaveToFile can
 * dispose its drawing surface before the file is written.
 */
namespace Eltador.Export.Pdf;

/// <summary>An <see cref="IPdfDocument"/> over a PDFsharp document.</summary>
internal class PdfDocument : IPdfDocument
{
    /// <summary>The default page: a 320 pt column inside 40 pt margins.</summary>
    public const double DefaultWidth = 400;
    public const double DefaultHeight = 680;
    public const double Margin = 40;

    private readonly PdfSharp.Pdf.PdfDocument _document = new();
    private readonly List<PdfPage> _pages = new();

    /// <summary>
    /// Null is stored as an empty string, so the getter returns "" after null is set.
    /// </summary>
    public string? Title { get => _document.Info.Title; set => _document.Info.Title = value ?? string.Empty; }

    public string? Subject { get => _document.Info.Subject; set => _document.Info.Subject = value ?? string.Empty; }

    public string? Creator { get => _document.Info.Creator; set => _document.Info.Creator = value ?? string.Empty; }

    public IPdfPage AddPage(double? width, double? height, bool withMargins)
    {
        var page = _document.AddPage();
        page.Width = PdfSharp.Drawing.XUnit.FromPoint(width ?? DefaultWidth);
        page.Height = PdfSharp.Drawing.XUnit.FromPoint(height ?? DefaultHeight);
        // With margins, the default 400-point width leaves a 320-point content width.
        var result = new PdfPage(page, withMargins ? Margin : 0);
        _pages.Add(result);
        return result;
    }

    public void SaveToFile(string path)
    {
        // Each page's XGraphics is disposed before saving, and the list is cleared so that pages
        // already saved are not disposed a second time by a later save.
        foreach (var page in _pages)
        {
            page.Dispose();
        }

        _pages.Clear();
        _document.Save(path);
    }
}
