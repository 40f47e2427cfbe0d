using PdfSharp.Fonts;

namespace Eltador.Export.Pdf;

/// <summary>Makes PDFsharp documents; the first one installs the font resolver PDFsharp needs off Windows.</summary>
public class PdfDocumentFactory : IPdfDocumentFactory
{
    private static readonly object FontLock = new();

    public IPdfDocument CreateDocument()
    {
        lock (FontLock)
        {
            if (GlobalFontSettings.FontResolver == null && !OperatingSystem.IsWindows())
            {
                GlobalFontSettings.FontResolver = new SystemFontResolver();
            }
        }

        return new PdfDocument();
    }
}
