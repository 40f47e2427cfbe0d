/*
 * Adds texture path resolution, with an embedded-texture fallback, to the file system provider
 * contract.
 */
using Eltador.FileSystem;
using Eltador.Sketchup.Plugin.Materials.Textures;

namespace Eltador.Sketchup.Plugin;

public interface ISketchupFileSystemProvider : IFileSystemProvider
{
    string ResolveTexturePath(string path, SerializedEmbeddedTexture embeddedTexture);
}
