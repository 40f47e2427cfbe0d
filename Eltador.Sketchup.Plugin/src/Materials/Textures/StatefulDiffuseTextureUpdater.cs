/*
 * Works out the path and physical size a material's diffuse texture should get from serialized
 * settings, then applies them. EvaluateUpdate records pending changes through the base class
 * setters, which raise the update flags. ApplyUpdateTo later applies only what was flagged. A
 * video thumbnail source, when set, takes priority over the serialized texture. Sizes come from
 * explicit width and height, from DiffuseTexture, or from the image's own default size.
 */
using Eltador.Cad.Materials;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.UnitConversion;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Materials.Textures;

public class StatefulDiffuseTextureUpdater : StatefulTextureUpdater
{
    public TextureSource? VideoThumbnailTexture { get; set; }
    
    public StatefulDiffuseTextureUpdater(ITexture initialTexture, ISketchupFileSystemProvider fileSystemProvider)
        : base(initialTexture, fileSystemProvider)
    {
        DiffuseTexture = null;
    }
    
    public override void EvaluateUpdate(SerializedTexture? newTexture)
    {
        // A filepath thumbnail supplies both path and size, while bitmap or file-content
        // thumbnails change only the size. With no thumbnail, or a thumbnail of another source
        // type, the serialized texture decides.
        switch (VideoThumbnailTexture)
        {
            case FilepathTextureSource filepathTextureSource:
            {
                UpdatedFilePath = filepathTextureSource.Filepath;
                UpdatedSize = GetTextureSize(newTexture, filepathTextureSource.Filepath);
                return;
            }
            case BitmapTextureSource or FileContentTextureSource:
            {
                if (TryGetTextureSize(newTexture, out var size))
                {
                    UpdatedSize = size;
                }

                return;
            }
        }

        // Check if there exists an actual update requestS
        if (IsNew(newTexture))
        {
            UpdatedFilePath = newTexture!.Filepath;
            UpdatedSize = GetTextureSize(newTexture, newTexture.Filepath);
        }
        else if (TryGetTextureSize(newTexture, out var size))
        {
            UpdatedSize = size;
        }
    }

    public override void ApplyUpdateTo(IMaterial material)
    {
        if (IsFilePathUpdated)
        {
            // The path goes through GetPathOrFallback, and the size is applied only after the new
            // texture has been set. A missing file leaves the material without a texture.
            material.SetTexture(FileSystemProvider.GetPathOrFallback(UpdatedFilePath!));
        }

        if (IsSizeUpdated)
        {
            material.Texture?.SetSize(UpdatedSize.x, UpdatedSize.y);
        }
    }

    private bool TryGetTextureSize(SerializedTexture? texture, out dvec2 size)
    {
        if (texture?.UseExplicitTransformation == true)
        {
            size = new dvec2(texture.Width, texture.Height);
            return true;
        }

        if (DiffuseTexture is null && InitialTexture is not null)
        {
            size = GetDefaultPhysicalSizeInMeters(InitialTexture);
            return true;
        }
        
        if (DiffuseTexture?.UseExplicitTransformation == true)
        {
            return TryGetTextureSize(DiffuseTexture, out size);
        }

        size = default;
        return false;
    }

    protected dvec2 GetTextureSize(SerializedTexture? texture, string fallbackTexturePath)
    {
        if (texture!.UseExplicitTransformation)
        {
            return new dvec2(texture.Width, texture.Height);
        }

        if (DiffuseTexture != null && DiffuseTexture.UseExplicitTransformation)
        {
            return GetTextureSize(DiffuseTexture, fallbackTexturePath);
        }

        var defaultSize = GetDefaultPhysicalSizeInMeters(fallbackTexturePath);
        // The size read from the file is written back into the passed texture, so the caller's
        // SerializedTexture carries it afterwards.
        texture.Width = defaultSize.x;
        texture.Height = defaultSize.y;
        return defaultSize;
    }
    
    public static bool IsNew(SerializedTexture? texture)
    {
        // A null texture, or any source other than an absolute path, counts as not new.
        return texture?.Source == SerializedTextureSource.TEXTURE_PATH_ABSOLUTE;
    }
}
