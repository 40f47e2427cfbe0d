/*
 * Font resolver that maps every family to one of two faces, "bold" or "regular", and ignores
 * italic. GetFont tries the candidate file names in order and searches each existing font folder
 * recursively for each one, returning the bytes of the first match. When no candidate is found, it
 * throws FileNotFoundException.
 */
using PdfSharp.Fonts;

namespace Eltador.Export.Pdf;

/// <summary>Resolves every family to a sans-serif TrueType font of the system (DejaVu Sans or Liberation
/// Sans), regular or bold.</summary>
internal class SystemFontResolver : IFontResolver
{
    private static readonly string[] FontDirectories = ["/usr/share/fonts", "/usr/local/share/fonts", "/System/Library/Fonts", "/Library/Fonts"];
    private static readonly string[] Regular = ["DejaVuSans.ttf", "LiberationSans-Regular.ttf", "Arial.ttf"];
    private static readonly string[] Bold = ["DejaVuSans-Bold.ttf", "LiberationSans-Bold.ttf", "Arial Bold.ttf"];

    public FontResolverInfo? ResolveTypeface(string familyName, bool bold, bool italic) => new(bold ? "bold" : "regular");

    public byte[]? GetFont(string faceName)
    {
        // Names form the outer loop, so the first name found in any folder wins over later names,
        // even if a later name sits in an earlier folder.
        var names = faceName == "bold" ? Bold : Regular;
        foreach (var name in names)
        {
            foreach (var directory in FontDirectories.Where(Directory.Exists))
            {
                // The folder tree is enumerated again on each call, and nothing found is cached
                // here.
                var path = Directory.EnumerateFiles(directory, name, SearchOption.AllDirectories).FirstOrDefault();
                if (path != null)
                {
                    return File.ReadAllBytes(path);
                }
            }
        }

        throw new FileNotFoundException($"No system font for the PDF: one of {string.Join(", ", names)} is needed.");
    }
}
