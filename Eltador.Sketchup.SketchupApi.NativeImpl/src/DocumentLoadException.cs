/*
 * Carries the path of a document that failed to load and the native result code that explains the
 * failure.
 */
namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public class DocumentLoadException(string filePath, SUResult error)
    : Exception($"Couldn't load {filePath}: {error}")
{
    public string FilePath { get; } = filePath;

    public SUResult Error { get; } = error;
}
