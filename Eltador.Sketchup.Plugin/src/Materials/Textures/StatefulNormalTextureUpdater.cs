/*
 * Applies evaluated changes to the material's normal texture. When the new path matched the
 * diffuse texture, the diffuse image is set as the normal texture; otherwise the path is resolved
 * with the embedded texture data. The size is applied last, to whatever normal texture the
 * material then has.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;
using SkiaSharp;

namespace Eltador.Sketchup.Plugin.Materials.Textures;

public class StatefulNormalTextureUpdater : StatefulNonDiffuseTextureUpdater
{
    public StatefulNormalTextureUpdater(ITexture initialTexture, ISketchupFileSystemProvider fileSystemProvider) : base(
        initialTexture, fileSystemProvider)
    {
    }

    public override void ApplyUpdateTo(IMaterial material)
    {
        if (IsFilePathUpdated)
        {
            if (ShouldUseDiffuse)
            {
                material.SetNormalTexture(material.Texture.ImageRep(false));
            }
            else
            {
                material.SetNormalTexture(FileSystemProvider.ResolveTexturePath(UpdatedFilePath!, EmbeddedTexture));
            }
        }

        if (IsSizeUpdated)
        {
            material.NormalTexture?.SetSize(UpdatedSize.x, UpdatedSize.y);
        }
    }
}
