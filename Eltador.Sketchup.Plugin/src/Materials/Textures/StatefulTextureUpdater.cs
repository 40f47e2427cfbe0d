/*
 * Shared state for texture updaters: the texture present at creation, the diffuse settings used
 * for fallbacks, and pending path and size changes. Setting UpdatedFilePath or UpdatedSize raises
 * the matching flag, even when the path is null. The subclasses' ApplyUpdateTo acts only on raised
 * flags. EvaluateUpdate must run before ApplyUpdateTo, since only it sets the pending values.
 */
using System.IO;
using Eltador.Cad.Materials;
using Eltador.Materials.Textures;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.UnitConversion;
using GlmSharp;
using SkiaSharp;

namespace Eltador.Sketchup.Plugin.Materials.Textures;

public abstract class StatefulTextureUpdater
{
    protected readonly ITexture? InitialTexture;

    protected readonly ISketchupFileSystemProvider FileSystemProvider;
    public SerializedTexture? DiffuseTexture { get; set; }
    public SerializedEmbeddedTexture? EmbeddedTexture { protected get; set; }

    /// <summary>
    /// Dereferences InitialTexture without a check; the non-diffuse path check tests it for null
    /// first.
    /// </summary>
    protected string? InitialTextureFileName => Path.GetFileName(InitialTexture!.FileName);

    private string? _updatedFilePath;
    protected string? UpdatedFilePath
    {
        get => _updatedFilePath;
        set
        {
            _updatedFilePath = value;
            IsFilePathUpdated = true;
        }
    }

    protected bool IsFilePathUpdated { get; set; }

    private dvec2 _updatedSize;
    protected dvec2 UpdatedSize
    {
        get => _updatedSize;
        set
        {
            _updatedSize = value;
            IsSizeUpdated = true;
        }
    }

    protected bool IsSizeUpdated { get; set; }
    
    public abstract void EvaluateUpdate(SerializedTexture? newTexture);
    public abstract void ApplyUpdateTo(IMaterial material);

    protected StatefulTextureUpdater(ITexture? initialTexture, ISketchupFileSystemProvider fileSystemProvider)
    {
        InitialTexture = initialTexture;
        
        FileSystemProvider = fileSystemProvider;
    }

    protected dvec2 GetDefaultPhysicalSizeInMeters(string filepath)
    {
        // Unlike the try variant in the non-diffuse updater, an error while opening or decoding
        // the file reaches the caller.
        using var fileStream = FileSystemProvider.OpenRead(filepath);
        using var bitmap = BitmapTools.Load(fileStream);
        var (width, height) = BitmapTools.GetPhysicalSizeInMeters(bitmap);
        return new dvec2(width, height);
    }

    protected static dvec2 GetDefaultPhysicalSizeInMeters(ITexture texture)
    {
        // Pixel counts are divided by 96 before the inch-to-meter conversion; a 960-pixel-wide
        // image gives 10 before conversion.
        double imageWidth = LengthUnitConverter.InchToMeter(texture.ImageWidth / 96d);
        double imageHeight = LengthUnitConverter.InchToMeter(texture.ImageHeight / 96d);
        return new dvec2(imageWidth, imageHeight);
    }
}
