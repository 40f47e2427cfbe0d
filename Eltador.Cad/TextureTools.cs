/*
 * Texture helpers: image decoding and size, alpha detection, file-type names and the texture
 * transformation matrix (a 2D scale in metres per repeat, then a rotation in degrees).
 */
using Eltador.Cad.Materials;
using GlmSharp;
using SkiaSharp;

namespace Eltador.Materials.Textures;

/// <summary>
/// Every decode failure here surfaces as an exception, never as a null bitmap.
/// </summary>
public static class BitmapTools
{
    /// <summary>The resolution assumed for an image that says nothing of its own.</summary>
    public const double DefaultDotsPerInch = 72;

    /// <summary>
    /// SKBitmap.Decode returns null on unreadable data, and that becomes InvalidDataException here,
    /// as it does in the byte-array branch below.
    /// </summary>
    public static SKBitmap Load(Stream stream) => SKBitmap.Decode(stream) ?? throw new InvalidDataException("The image cannot be decoded");

    /// <summary>Width and height in metres at the default resolution.</summary>
    public static (double Width, double Height) GetPhysicalSizeInMeters(SKBitmap bitmap) =>
        (bitmap.Width / DefaultDotsPerInch * 0.0254, bitmap.Height / DefaultDotsPerInch * 0.0254);

    /// <summary>The bitmap's pixels as an RGBA texture source.</summary>
    public static BitmapTextureSource ToTextureSource(this SKBitmap bitmap, string? filenameHint)
    {
        // The Rgba8888 copy makes the bytes match PixelFormat.RGBA whatever the input's color
        // type, and its Bytes are read before the using disposes it.
        using var rgba = bitmap.Copy(SKColorType.Rgba8888);
        return new BitmapTextureSource
        {
            Bitmap = rgba.Bytes,
            PixelWidth = rgba.Width,
            PixelHeight = rgba.Height,
            PixelFormat = PixelFormat.RGBA,
            FilenameHint = filenameHint,
        };
    }

    /// <summary>Decodes a texture source of any kind.</summary>
    public static SKBitmap Load(TextureSource source)
    {
        // File bytes and file paths go through Skia's decoder, while a raw bitmap is only wrapped,
        // with its pixels copied as they are.
        switch (source)
        {
            case FileContentTextureSource content:
                return SKBitmap.Decode(content.Content) ?? throw new InvalidDataException("The image cannot be decoded");
            case FilepathTextureSource file:
                using (var stream = File.OpenRead(file.Filepath))
                {
                    return Load(stream);
                }
            case BitmapTextureSource bitmap:
                // Only RGBA, BGRA32 and Gray8 have a Skia color type here, so RGB, BGR and any
                // other format throw NotSupportedException.
                var colorType = bitmap.PixelFormat switch
                {
                    PixelFormat.RGBA => SKColorType.Rgba8888,
                    PixelFormat.BGRA32 => SKColorType.Bgra8888,
                    PixelFormat.Gray8 => SKColorType.Gray8,
                    _ => throw new NotSupportedException($"Pixel format {bitmap.PixelFormat}"),
                };
                var result = new SKBitmap(new SKImageInfo(bitmap.PixelWidth, bitmap.PixelHeight, colorType, SKAlphaType.Unpremul));
                // Copies the smaller of the two lengths, so a short array leaves the rest of the
                // pixels unwritten and a long one is cut. For example, a 2×2 RGBA bitmap holds 16
                // bytes, so a 20-byte array copies 16.
                System.Runtime.InteropServices.Marshal.Copy(bitmap.Bitmap, 0, result.GetPixels(), Math.Min(bitmap.Bitmap.Length, result.ByteCount));
                return result;
            default:
                throw new ArgumentException("Invalid texture source", nameof(source));
        }
    }
}

public interface IAlphaMaskDetector
{
    /// <summary>Whether the image has pixels that are not fully opaque.</summary>
    bool HasAlphaChannel(TextureSource textureSource);
}

public class AlphaMaskDetector : IAlphaMaskDetector
{
    public bool HasAlphaChannel(TextureSource textureSource)
    {
        // Pixel formats without alpha answer false without decoding anything.
        if (textureSource is BitmapTextureSource { PixelFormat: PixelFormat.RGB or PixelFormat.BGR or PixelFormat.Gray8 })
        {
            return false;
        }
        using var bitmap = BitmapTools.Load(textureSource);
        // An Opaque bitmap cannot hold a translucent pixel, so the scan is skipped.
        if (bitmap.AlphaType == SKAlphaType.Opaque)
        {
            return false;
        }
        // Stops at the first pixel with alpha below 255. An image that carries an alpha channel
        // but is fully opaque is scanned to the end and gives false.
        for (var y = 0; y < bitmap.Height; y++)
        {
            for (var x = 0; x < bitmap.Width; x++)
            {
                if (bitmap.GetPixel(x, y).Alpha < 255)
                {
                    return true;
                }
            }
        }
        return false;
    }
}

public static class BitmapEncodingHelper
{
    /// <summary>
    /// Matching ignores case but needs the dot: ".JPEG" gives JPEG, while "png" gives false.
    /// </summary>
    public static bool TryGetFromFileExtension(string extension, out BitmapEncoding encoding)
    {
        switch (extension.ToLowerInvariant())
        {
            case ".jpg":
            case ".jpeg":
                encoding = BitmapEncoding.JPEG;
                return true;
            case ".png":
                encoding = BitmapEncoding.PNG;
                return true;
            case ".bmp":
                encoding = BitmapEncoding.BMP;
                return true;
            default:
                encoding = default;
                return false;
        }
    }

    public static BitmapEncoding FromFileExtension(string extension) =>
        TryGetFromFileExtension(extension, out var encoding) ? encoding : throw new NotSupportedException($"Image type {extension}");

    /// <summary>
    /// JPEG always maps to ".jpg", so a ".jpeg" name comes back as ".jpg".
    /// </summary>
    public static string ToFileExtension(this BitmapEncoding encoding) => encoding switch
    {
        BitmapEncoding.JPEG => ".jpg",
        BitmapEncoding.PNG => ".png",
        BitmapEncoding.BMP => ".bmp",
        _ => throw new ArgumentOutOfRangeException(nameof(encoding), encoding, null),
    };

    private static readonly string[] VideoExtensions = [".mp4", ".mov", ".avi", ".webm", ".mkv", ".wmv"];

    /// <summary>
    /// Path.GetExtension keeps the dot, so "clip.MP4" matches, while a null path or one without an
    /// extension gives false.
    /// </summary>
    public static bool IsVideoTextureFile(this string? filepath) =>
        filepath != null && VideoExtensions.Contains(Path.GetExtension(filepath).ToLowerInvariant());
}

public readonly record struct DecomposedTransformation(double Width, double Height, double RotationAngle);

public static class TextureTransformationHelper
{
    /// <summary>A texture repeating every width × height metres, turned by the angle in degrees.</summary>
    public static ExplicitTransformation GetTransformationDouble(double width, double height, double rotationAngle)
    {
        // The columns are the rotated U axis scaled by width and the rotated V axis scaled by
        // height. For width 2, height 1 and 90°, sin is 1 and cos about 0, so the columns are (0,
        // 2, 0) and (-1, 0, 0).
        var radians = rotationAngle * Math.PI / 180;
        var (sin, cos) = Math.SinCos(radians);
        return new ExplicitTransformation
        {
            Transformation = new dmat3(new dvec3(cos * width, sin * width, 0), new dvec3(-sin * height, cos * height, 0), new dvec3(0, 0, 1)),
        };
    }

    /// <summary>
    /// Inverts GetTransformationDouble from the lengths of the first two columns and the first
    /// column's angle. The example above gives width sqrt(0+4)=2, height 1 and atan2(2, 0)=90°. A
    /// negative width does not survive: width -2 at 0° comes back as width 2 at 180°.
    /// </summary>
    public static DecomposedTransformation DecomposeTransformation(dmat3 transformation)
    {
        var width = Math.Sqrt(transformation.m00 * transformation.m00 + transformation.m01 * transformation.m01);
        var height = Math.Sqrt(transformation.m10 * transformation.m10 + transformation.m11 * transformation.m11);
        return new DecomposedTransformation(width, height, Math.Atan2(transformation.m01, transformation.m00) * 180 / Math.PI);
    }
}
