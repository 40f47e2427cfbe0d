/*
 * Declares file-system access with two path helpers: one returns a path or a fallback, and one
 * resolves a texture path together with an embedded texture record.
 */
using Eltador.FileSystem;
using Eltador.Sketchup.Plugin.Materials.Textures;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin
{
    public interface ISketchupFileSystemProvider : IFileSystemProvider
    {
        string GetPathOrFallback(string path);
        string ResolveTexturePath(string path, SerializedEmbeddedTexture embeddedTexture);
    }
}
