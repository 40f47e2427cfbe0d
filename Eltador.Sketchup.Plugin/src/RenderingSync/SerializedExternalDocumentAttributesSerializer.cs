/*
 * Reads and writes the external file path that a proxy component definition stores in the
 * "Eltador.Proxy" attribute dictionary under "FileName". Writing stores the string as given.
 * Reading turns a relative value into an existing absolute path when it can, trying the
 * definition's own .skp folder before the model's folder, and otherwise returns the stored value
 * unchanged. ExternalDocumentFileWatcher uses the result to decide which directory and file to
 * watch.
 */
using System.Collections.Generic;
using System.IO;
using Eltador.FileSystem;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync;

public class SerializedExternalDocumentAttributesSerializer : ISerializedExternalDocumentAttributesSerializer
{
    public const string DictionaryName = "Eltador.Proxy";
    public const string DataKey = "FileName";
    private readonly IFileSystemProvider _fileSystemProvider;
    /// <summary>
    /// Cached once per instance; values containing these characters are returned untouched rather
    /// than passed to Path methods.
    /// </summary>
    private readonly char[] _invalidChars = Path.GetInvalidPathChars();

    public SerializedExternalDocumentAttributesSerializer(IFileSystemProvider fileSystemProvider)
    {
        _fileSystemProvider = fileSystemProvider;
    }

    public string? ReadFrom(IComponentDefinition definition)
    {
        // Reads without creating the dictionary, so a definition without proxy data gets null
        // below.
        var watchedFilePath = definition.AttributeDictionary(DictionaryName, false)?[DataKey];
        try
        {
            if (string.IsNullOrEmpty(watchedFilePath))
            {
                return null;
            }

            // Such a value cannot be combined with a folder, so it is returned raw.
            if (watchedFilePath.IndexOfAny(_invalidChars) >= 0)
            {
                return watchedFilePath;
            }

            // Rooted paths are returned without checking that the file exists.
            if (Path.IsPathRooted(watchedFilePath))
            {
                return watchedFilePath;
            }

            // If watched file path is a relative path we need to construct the rooted path manually.
            // The steps we need to take to find the directory of the watched file are complicated!
            // We either find the path from the definition (= .skp file itself that we export to
            // with relative paths) OR the model (= instance from which we export also with relative paths).
            // First, we need to convert the model path into a directory, so we know where to search for
            // existing files. Besides making the path, we need to check whether it exists.
            // From there, we can construct the actual path for the proxy component.
            // NOTE: We need to ensure it actually exists because otherwise SketchUp might not
            // create the necessary folders if we export the file.
            foreach (var targetPath in GetRelativeTargetPaths(definition))
            {
                // A null or empty candidate path is skipped, as is one containing invalid
                // characters.
                if (string.IsNullOrEmpty(targetPath) || targetPath.IndexOfAny(_invalidChars) >= 0)
                {
                    continue;
                }

                var targetDirectory = Path.GetDirectoryName(targetPath);
                if (targetDirectory is null)
                {
                    continue;
                }

                // Example: definition path "C:\proj\scene.skp" and stored "parts\lamp.skp" give
                // "C:\proj\parts\lamp.skp"; if that file is absent, the model's folder is tried
                // next.
                var possiblePath = Path.Combine(targetDirectory, watchedFilePath);
                if (_fileSystemProvider.Exists(possiblePath))
                {
                    return possiblePath;
                }
            }

            // If the root path couldn't be constructed, we just return the relative path we originially had.
            return watchedFilePath;
        }
        catch
        {
            // Any exception during resolution falls back to the raw stored value, which may still
            // be relative.
            return watchedFilePath;
        }
    }

    /// <summary>
    /// Order matters: the definition's own file location is tried before the model's.
    /// </summary>
    private IEnumerable<string?> GetRelativeTargetPaths(IComponentDefinition definition)
    {
        yield return definition.Path; // Definition Path, i.e. Path of .skp file

        yield return definition.Model.Path; // Model path, i.e. Model running the export dialog
    }

    public void WriteTo(IComponentDefinition definition, string externalDocumentFile)
    {
        // Stored verbatim with no normalization, so a relative path stays relative and is resolved
        // again on every read.
        definition.AttributeDictionary(DictionaryName, true)[DataKey] = externalDocumentFile;
    }
}
