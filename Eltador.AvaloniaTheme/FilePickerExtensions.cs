using Avalonia.Platform.Storage;

namespace Eltador.ExtensionMethods;

public static partial class FilePickerExtensions
{
    /// <summary>
    /// The file types of a filter written as "Name|*.a;*.b|Other name|*.c" (pairs of a display name
    /// and a pattern list), or as a bare pattern list "*.a;*.b" named by <paramref name="name"/>.
    /// </summary>
    public static List<FilePickerFileType> GetFilePickerTypesList(this string filter, string? name = null)
    {
        var parts = filter.Split('|');
        if (parts.Length == 1)
        {
            return [CreateType(name ?? filter, filter)];
        }

        var types = new List<FilePickerFileType>();
        for (var i = 0; i + 1 < parts.Length; i += 2)
        {
            types.Add(CreateType(parts[i], parts[i + 1]));
        }
        return types;
    }

    private static FilePickerFileType CreateType(string name, string patterns) => new(name)
    {
        Patterns = patterns.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries),
    };
}
