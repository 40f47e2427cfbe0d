/*
 * Base for the normal and roughness texture updaters; it evaluates size and path separately from
 * the serialized settings. A null texture means the texture is cleared: the path becomes null and
 * the size falls back to the initial texture's default. A new path is recorded only when its file
 * name differs from the initial texture's. A path equal to the diffuse texture's path marks the
 * diffuse image for reuse.
 */
using System;
using System.IO;
using Eltador.Materials.Textures;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;
using SkiaSharp;

namespace Eltador.Sketchup.Plugin.Materials.Textures;

public abstract class StatefulNonDiffuseTextureUpdater : StatefulTextureUpdater
{
    protected bool ShouldUseDiffuse { get; set; }

    protected StatefulNonDiffuseTextureUpdater(ITexture initialTexture, ISketchupFileSystemProvider fileSystemProvider)
        : base(initialTexture, fileSystemProvider)
    {
    }
    
    public override void EvaluateUpdate(SerializedTexture? newTexture)
    {
        EvaluateSizeUpdate(newTexture);
        EvaluatePathUpdate(newTexture);
    }

    private void EvaluateSizeUpdate(SerializedTexture? newTexture)
    {
        // This is needed because UseExplicitTransformation is defaulted to False when having no material in the assigner
        // and as such we will not be able to have the bump texture scaled up correctly
        if (newTexture is null)
        {
            UpdatedSize = GetDefaultPhysicalSizeInMeters(InitialTexture!);
        }
        else if (newTexture.UseExplicitTransformation)
        {
            UpdatedSize = GetTextureSize(newTexture, newTexture.Filepath);
        }
        // Non-diffuse texture can try to use diffuse texture transform as a fallback when doesn't have any defined
        else if (DiffuseTexture is not null)
        {
            // Copies the diffuse width and height as they are, without reading any file.
            UpdatedSize = new dvec2(DiffuseTexture.Width, DiffuseTexture.Height);
        }
        else if (TryGetDefaultPhysicalSizeInMeters(newTexture.Filepath, out var size))
        {
            // If the file cannot be opened or decoded, no size is recorded and IsSizeUpdated keeps
            // its previous value.
            UpdatedSize = size;
        }
    }

    private void EvaluatePathUpdate(SerializedTexture? newTexture)
    {
        // Both flags are lowered first, so a texture with the same file name as before leaves the
        // path untouched.
        IsFilePathUpdated = false;
        ShouldUseDiffuse = false;
        if (newTexture is null)
        {
            IsFilePathUpdated = true;
            UpdatedFilePath = null;
            return;
        }

        string? texturePath = Path.GetFileName(newTexture.Filepath);
        // Only file names are compared, ignoring case, so "D:\x\Bump.PNG" against an initial
        // "bump.png" counts as unchanged even when it is in another folder.
        if (InitialTexture is null || !string.Equals(texturePath, InitialTextureFileName, StringComparison.InvariantCultureIgnoreCase))
        {
            IsFilePathUpdated = true;
            UpdatedFilePath = newTexture.Filepath;
            // This is an exact, case-sensitive comparison of full paths, unlike the file-name
            // check above.
            if (newTexture.Filepath == DiffuseTexture?.Filepath)
            {
                ShouldUseDiffuse = true;
            }
        }
    }

    protected dvec2 GetTextureSize(SerializedTexture? texture, string fallbackTexturePath)
    {
        if (texture is not null)
            return new dvec2(texture.Width, texture.Height);
        return GetDefaultPhysicalSizeInMeters(fallbackTexturePath);
    }

    private bool TryGetDefaultPhysicalSizeInMeters(string filepath, out dvec2 size)
    {
        try
        {
            using var fileStream = FileSystemProvider.OpenRead(filepath);
            using var bitmap = BitmapTools.Load(fileStream);
            var (width, height) = BitmapTools.GetPhysicalSizeInMeters(bitmap);
            size = new dvec2(width, height);
            return true;
        }
        catch (Exception)
        {
            size = new dvec2(0d, 0d);
            return false;
        }
    }
}
