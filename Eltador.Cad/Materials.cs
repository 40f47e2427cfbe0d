/*
 * The renderer's material model: a material kind with its albedo, height, reflection and
 * transparency settings, textures with their image sources and transformations, and the CAD's
 * material services.
 */
using Eltador.Cad.Documents;
using Eltador.Events;
using GlmSharp;

namespace Eltador.Cad.Materials;

/// <summary>
/// Mutable base of every material kind. Each subclass declares its own Reflection and Transparency
/// with the settings type it accepts, so code that reaches them must switch on the concrete class.
/// </summary>
public abstract class Material
{
    public string Name { get; set; } = string.Empty;
    public string[] PersistentId { get; set; } = [];
    /// <summary>
    /// Null means no albedo, and MaterialPreview.Create then falls back to white with no image.
    /// </summary>
    public AlbedoSettings? Albedo { get; set; }
    public HeightSettings? Height { get; set; }

    /// <summary>Whether both sides of the surfaces are drawn; null where the host keeps no such flag for the material.</summary>
    public bool? DoubleSided { get; set; }

    /// <summary>The preview the material lists show: the material's colour and first image.</summary>
    public MaterialPreview CreatePreview() => MaterialPreview.Create(this);
}

/// <summary>
/// Takes FullReflectionSettings, so unlike glass it carries Metallic; CreateFallbackMaterial builds
/// this kind with roughness 0.9 and specular 0.5.
/// </summary>
public class DefaultMaterial : Material
{
    public FullReflectionSettings? Reflection { get; set; }
    public TransparencySettings? Transparency { get; set; }
}

public class GlassMaterial : Material
{
    public BasicReflectionSettings? Reflection { get; set; }
    public TransparencySettings? Transparency { get; set; }
}

public class ClearcoatMaterial : Material
{
    public FullReflectionSettings? Reflection { get; set; }
}

/// <summary>
/// Its transparency is only a mask texture, without the opacity, tint or refractive index of
/// AlphaTransparencySettings.
/// </summary>
public class FoliageMaterial : Material
{
    public BasicReflectionSettings? Reflection { get; set; }
    public MaskTextureTransparencySettings? Transparency { get; set; }
}

public class GrassMaterial : Material
{
    public BasicReflectionSettings? Reflection { get; set; }
    public GrassSettings? GrassSettings { get; set; }
}

public class CarpetMaterial : Material
{
    public BasicReflectionSettings? Reflection { get; set; }
    public CarpetSettings? CarpetSettings { get; set; }
}

public class SelfIlluminatedMaterial : Material
{
    public BasicReflectionSettings? Reflection { get; set; }
    public MaskTextureTransparencySettings? Transparency { get; set; }
    public IlluminationSettings? Illumination { get; set; }
}

/// <summary>
/// Carries no Reflection or Transparency. Built directly, its wave and caustics numbers are 0,
/// while the presets in MaterialKeywordConstants set them; the ocean preset, for example, has wave
/// height 0.5 and wave scale 10.
/// </summary>
public class WaterMaterial : Material
{
    public ColorSource? WaterColor { get; set; }
    public double WaveHeight { get; set; }
    public double WaveScale { get; set; }
    public double CausticsIntensity { get; set; }
    public WindSettings? WindSettingsOverrides { get; set; }
}

/// <summary>A colour (linear RGB, 0–1) or the host's colour of an object.</summary>
public abstract record ColorSource
{
    /// <summary>
    /// Lets a dvec3 stand wherever a ColorSource is expected and always yields an ExplicitColor;
    /// the presets cast AlbedoColorFallback (0.8, 0.8, 0.8) this way.
    /// </summary>
    public static implicit operator ColorSource(dvec3 color) => new ExplicitColor(color);
}

public record ExplicitColor(dvec3 Color) : ColorSource
{
    /// <summary>
    /// Both conversions are explicit and must be written as casts; the dvec3 cast simply returns
    /// Color.
    /// </summary>
    public static explicit operator ExplicitColor(dvec3 color) => new(color);

    public static explicit operator dvec3(ExplicitColor color) => color.Color;
}

/// <summary>
/// Comes in three kinds: a plain colour, a texture with a tint, or a texture with both a colour and
/// an ImageFade value.
/// </summary>
public abstract record AlbedoSettings;

public record ColorAlbedoSettings : AlbedoSettings
{
    public ColorSource? Color { get; init; }
}

public record TextureAlbedoSettings : AlbedoSettings
{
    public Texture? Texture { get; init; }
    public ColorSource? TintColor { get; init; }
}

public record ColoredTextureAlbedoSettings : AlbedoSettings
{
    public Texture? Texture { get; init; }
    public ColorSource? Color { get; init; }
    public ColorSource? TintColor { get; init; }
    public double ImageFade { get; init; }
}

/// <summary>
/// Each kind pairs one image texture with one strength value under its own property names.
/// </summary>
public abstract record HeightSettings;

public record NormalHeightSettings : HeightSettings
{
    public ImageTexture? NormalTexture { get; init; }
    public double Intensity { get; init; }
}

public record BumpHeightSettings : HeightSettings
{
    public ImageTexture? BumpTexture { get; init; }
    public double Amount { get; init; }
}

public record DisplacementHeightSettings : HeightSettings
{
    public ImageTexture? DisplacementTexture { get; init; }
    public double Amount { get; init; }
}

public record UnspecifiedHeightSettings : HeightSettings
{
    public ImageTexture? Texture { get; init; }
    public double Height { get; init; }
}

public abstract record RoughnessSettings;

public record PlainRoughnessSettings : RoughnessSettings
{
    public double Roughness { get; init; }
}

/// <summary>
/// Keeps a single roughness number next to the texture, under the name RoughnessFallback.
/// </summary>
public record TextureRoughnessSettings : RoughnessSettings
{
    public ImageTexture? RoughnessTexture { get; init; }
    public double RoughnessFallback { get; init; }
}

public record BasicReflectionSettings
{
    public RoughnessSettings? Roughness { get; init; }
    public double Specular { get; init; }
}

/// <summary>
/// Derives from BasicReflectionSettings, so a full setting may go wherever a basic one is typed,
/// and pattern matches on Basic also catch it.
/// </summary>
public record FullReflectionSettings : BasicReflectionSettings
{
    public double Metallic { get; init; }
}

public abstract record TransparencySettings;

public record AlphaTransparencySettings : TransparencySettings
{
    public double Opacity { get; init; }
    public ColorSource? TintColor { get; init; }
    public double RefractiveIndex { get; init; }
}

/// <summary>
/// Adds no members; only its type tells it apart from plain AlphaTransparencySettings, so a switch
/// must test it before its base.
/// </summary>
public record FrostedGlassTransparencySettings : AlphaTransparencySettings;

public record TransparencyTextureTransparencySettings : AlphaTransparencySettings
{
    public ImageTexture? TransparencyTexture { get; init; }
}

public record MaskTextureTransparencySettings : TransparencySettings
{
    public ImageTexture? MaskTexture { get; init; }
}

public record IlluminationSettings
{
    public double Strength { get; init; }
    public ColorSource? Color { get; init; }
}

public record GrassSettings
{
    public double Height { get; init; }
    public double HeightVariation { get; init; }
}

public record CarpetSettings
{
    public double Height { get; init; }
    public double HeightVariation { get; init; }
}

public record WindSettings
{
    public double Intensity { get; init; }
    public double DirectionAngle { get; init; }
}

public abstract record Texture
{
    public SlotSource Slot { get; init; }
    /// <summary>
    /// Brightness starts at 1.0, while the other members keep their defaults: Slot ALBEDO, not
    /// inverted and no transformation.
    /// </summary>
    public double Brightness { get; init; } = 1.0;
    public bool IsInverted { get; init; }
    /// <summary>
    /// Null is a third state beside ImplicitTransformation and ExplicitTransformation.
    /// </summary>
    public Transformation? Transformation { get; init; }
}

public record ImageTexture : Texture
{
    public TextureSource? ImageSource { get; init; }
}

public record VideoTexture : Texture
{
    public TextureSource? VideoSource { get; init; }
    public TextureSource? ThumbnailSource { get; init; }
}

/// <summary>How a texture lies on the faces: from the host's UVs, or scaled, moved and turned.</summary>
public abstract record Transformation;

public record ImplicitTransformation : Transformation;

/// <summary>Columns: the texture's x and y axes in metres on the face (scale and rotation).</summary>
public record ExplicitTransformation : Transformation
{
    /// <summary>
    /// Defaults to the identity matrix, so each texture axis spans one metre with no rotation.
    /// </summary>
    public dmat3 Transformation { get; init; } = new(new dvec3(1, 0, 0), new dvec3(0, 1, 0), new dvec3(0, 0, 1));
}

public enum SlotSource
{
    ALBEDO,
    MASK,
    ROUGHNESS,
    AlbedoTexture,
    OpacityTexture,
}

/// <summary>Where a texture's image comes from.</summary>
public abstract record TextureSource
{
    public string? FilenameHint { get; init; }
}

public record BitmapTextureSource : TextureSource
{
    /// <summary>
    /// Raw pixel bytes whose layout is given by PixelWidth, PixelHeight and PixelFormat; empty by
    /// default.
    /// </summary>
    public byte[] Bitmap { get; init; } = [];
    public int PixelWidth { get; init; }
    public int PixelHeight { get; init; }
    public PixelFormat PixelFormat { get; init; }
}

public record FileContentTextureSource : TextureSource
{
    public byte[] Content { get; init; } = [];
    public BitmapEncoding ImageType { get; init; }
}

public record FilepathTextureSource : TextureSource
{
    public string Filepath { get; init; } = string.Empty;
}

public static class TextureSourceExtensions
{
    /// <summary>The file name the image had, for a file path the path itself.</summary>
    public static string? GetFilenameHint(this TextureSource? source) =>
        source?.FilenameHint ?? (source as FilepathTextureSource)?.Filepath;
}

public enum PixelFormat
{
    RGB,
    RGBA,
    BGR,
    BGRA32,
    ABGR,
    Gray8,
}

public enum BitmapEncoding
{
    JPEG,
    PNG,
    BMP,
}

public enum TextureSourceOption
{
    BitmapReadInlineOrCache,
    IncludeData,
    FileContent,
    NativeUncached,
    Original,
}

public enum TextureTransformationUnit
{
    US_INCHES,
    METERS,
}

public enum MaterialImportResult
{
    SUCCEEDED,
    SAME_NAME_EXISTS,
}

/// <summary>What a material list shows for a material: its colour and, if it has one, its image.</summary>
public record MaterialPreview(dvec3 Color, TextureSource? Image)
{
    /// <summary>
    /// Only an ExplicitColor counts as a colour and only an ImageTexture as an image. A colour
    /// albedo gives its colour and no image; a texture albedo gives white and the image, dropping
    /// its tint; a coloured texture needs both an ImageTexture and an ExplicitColor. Anything else,
    /// such as a null albedo or a VideoTexture, gives white with no image.
    /// </summary>
    public static MaterialPreview Create(Material material) => material.Albedo switch
    {
        ColorAlbedoSettings { Color: ExplicitColor color } => new(color.Color, null),
        TextureAlbedoSettings { Texture: ImageTexture texture } => new(dvec3.Ones, texture.ImageSource),
        ColoredTextureAlbedoSettings { Texture: ImageTexture texture, Color: ExplicitColor color } => new(color.Color, texture.ImageSource),
        _ => new(dvec3.Ones, null),
    };
}

public record MaterialNameValidationResult
{
    public bool IsNameValid { get; init; }
    public int NumberOfNameDuplicates { get; init; }
    /// <summary>
    /// True whenever NumberOfNameDuplicates is 1 or more, and false at 0.
    /// </summary>
    public bool NameExists => NumberOfNameDuplicates > 0;
}

public interface ICadMaterial
{
    ICadDocument Document { get; }
    string Name { get; }
    MaterialPreview Preview { get; }
    /// <summary>
    /// Defaults to BitmapReadInlineOrCache when no option is given.
    /// </summary>
    Task<Material> ReadAsync(TextureSourceOption textureSourceOption = TextureSourceOption.BitmapReadInlineOrCache);
    Task WriteAsync(Material data);
}

public interface ICadMaterials
{
    bool AreMaterialEventsSupported { get; }
    TextureTransformationUnit TextureTransformationUnit { get; }
    Task<ICadMaterial[]> GetAllMaterialsAsync(ICadDocument document);
    /// <summary>
    /// Returns the material together with a result that is SUCCEEDED or SAME_NAME_EXISTS, the two
    /// values of MaterialImportResult.
    /// </summary>
    Task<(ICadMaterial, MaterialImportResult)> ImportMaterialAsync(ICadDocument document, string name, Material material);
    Task<string> SanitizeMaterialNameAsync(string materialName);
    Task<MaterialNameValidationResult> ValidateMaterialNameAsync(ICadDocument document, string materialName);
    Task<ICadMaterial[]> GetAppearanceGroupAsync(ICadMaterial material);
    /// <summary>
    /// Accepts null, matching the nullable SelectedMaterial of SelectedMaterialChangedEventArgs.
    /// </summary>
    Task SelectMaterialAsync(ICadMaterial? material);
    event EventHandler<MaterialAddedEventArgs>? MaterialAdded;
    event EventHandler<MaterialRemovedEventArgs>? MaterialRemoved;
    event EventHandler<MaterialChangedEventArgs>? MaterialChanged;
    event EventHandler<SelectedMaterialChangedEventArgs>? SelectedMaterialChanged;
    /// <summary>
    /// Its arguments derive from AsyncEventArgs, like those of the library request below, and add
    /// the selected material, which may be null.
    /// </summary>
    event EventHandler<MaterialEditorOpenEventArgs>? OpenMaterialEditorRequested;
    Task RequestOpenMaterialEditorAsync();
    event EventHandler<AsyncEventArgs>? OpenMaterialLibraryRequested;
    Task RequestOpenMaterialLibraryAsync();
}

public class MaterialAddedEventArgs : EventArgs
{
    public ICadMaterial Material { get; init; } = null!;
}

public class MaterialRemovedEventArgs : EventArgs
{
    public ICadMaterial Material { get; init; } = null!;
}

public class MaterialChangedEventArgs : EventArgs
{
    public ICadMaterial Material { get; init; } = null!;
}

public class SelectedMaterialChangedEventArgs : EventArgs
{
    public ICadMaterial? SelectedMaterial { get; init; }
}

public class MaterialEditorOpenEventArgs : AsyncEventArgs
{
    public ICadMaterial? SelectedMaterial { get; init; }
}
