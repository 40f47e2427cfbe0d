namespace Eltador.IO;

/// <summary>Makes a name usable as a file name on every system the product runs on.</summary>
public static class FilenameSanitizer
{
    private static readonly char[] InvalidChars = [.. Path.GetInvalidFileNameChars(), '<', '>', ':', '"', '/', '\\', '|', '?', '*'];

    public static string RemoveInvalidFilenameChars(string filename) =>
        string.Concat(filename.Where(c => !InvalidChars.Contains(c) && !char.IsControl(c)));
}
