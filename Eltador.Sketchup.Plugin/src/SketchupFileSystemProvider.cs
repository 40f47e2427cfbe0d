/*
 * Resolves texture file paths for SketchUp materials. An existing file is used directly, and
 * embedded texture bytes are written to a temporary file when the path does not exist. A non-empty
 * path to a missing file becomes null so the fallback case can be told apart.
 */
using System.IO;
using Eltador.FileSystem;
using Eltador.Sketchup.Plugin.Materials.Textures;

namespace Eltador.Sketchup.Plugin;

public class SketchupFileSystemProvider : NativeFileSystemProvider, ISketchupFileSystemProvider
{
    public SketchupFileSystemProvider(ILogger logger)
        : base(logger)
    {
    }

    public string ResolveTexturePath(string path, SerializedEmbeddedTexture embeddedTexture)
    {
        if (Exists(path))
        {
            return path;
        }

        if (string.IsNullOrEmpty(path) || embeddedTexture == null)
        {
            return null;
        }

        // The temp file keeps only the original file name, so textures with the same name from
        // different folders share one temp path.
        string tempTexturePath = Path.Combine(TempPath.GetTempPath(), Path.GetFileName(path));
        WriteAllBytes(tempTexturePath, embeddedTexture.Content.Content);
        return tempTexturePath;
    }
    
    public static string FallbackTextureFilename => "invalidTexture.png";

    public string GetPathOrFallback(string path)
    {
        // When a texture is missing in SketchUp, the embedded texture is not replaced with a path to a texture
        // In this case the fallback texture is send to Eltador
        // To distinguish this case, the path is set to null in comparison to the cases when the embedded texture is replaced
        // for transparency detection
        return IsInvalidFilePath(path) 
            ? null
            : path;
    }
    
    /// <summary>
    /// Null or empty paths count as valid here, so GetPathOrFallback returns them unchanged; only a
    /// non-empty path to a missing file becomes null.
    /// </summary>
    private bool IsInvalidFilePath(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }

        return !Exists(path);
    }
}
