/*
 * Applies evaluated changes to the roughness texture in the same way as the normal updater: it
 * either reuses the diffuse image or resolves the path with embedded data. Resizing is skipped
 * when the material has no roughness texture after the path change.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Materials.Textures;

public class StatefulRoughnessTextureUpdater : StatefulNonDiffuseTextureUpdater
{
    public StatefulRoughnessTextureUpdater(ITexture? initialTexture, ISketchupFileSystemProvider fileSystemProvider) : base(
        initialTexture, fileSystemProvider)
    {
    }

    public override void ApplyUpdateTo(IMaterial material)
    {
        if (IsFilePathUpdated)
        {
            if (ShouldUseDiffuse)
            {
                material.SetRoughnessTexture(material.Texture.ImageRep(false));
            }
            else
            {
                material.SetRoughnessTexture(FileSystemProvider.ResolveTexturePath(UpdatedFilePath!, EmbeddedTexture));
            }
        }

        if (IsSizeUpdated)
        {
            material.RoughnessTexture?.SetSize(UpdatedSize.x, UpdatedSize.y);
        }
    }
}
