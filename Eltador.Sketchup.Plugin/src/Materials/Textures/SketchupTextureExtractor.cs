/*
 * Turns a material's texture into a TextureSource for the renderer, either as the file bytes
 * SketchUp writes out or as an uncompressed pixel array. The public methods pick a bitmap encoding
 * from the texture's file name and fall back to JPEG. They then either write the texture to a
 * temporary file or read pixels from SketchUp's image representation. Pixel extraction switches to
 * file content for very large images or when reading pixels fails. For partly transparent
 * colorized diffuse textures it decodes the written file instead. Every temporary file gets a
 * fresh GUID name in one shared directory and is deleted afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Eltador.Cad.Materials;
using Eltador.FileSystem;
using Eltador.IO;
using Eltador.Materials.Textures;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.Materials.Textures;

public class SketchupTextureExtractor : ISketchupTextureExtractor
{
    private readonly IFileSystemProvider _fileSystemProvider;

    private static readonly IEnumerable<BitmapEncoding> SketchupSupportedBitmapEncodings = new[]
    {
        BitmapEncoding.BMP, BitmapEncoding.JPEG, BitmapEncoding.PNG
    };
    private readonly string _pathToExportedTextures;
    private const BitmapEncoding DefaultBitmapEncoding = BitmapEncoding.JPEG;
    /// <summary>
    /// 536,870,912 bytes; a 16384 by 16384 image at 32 bits per pixel needs 1,073,741,824 bytes and
    /// goes out as file content, while 8192 by 8192 needs 268,435,456 and stays a bitmap.
    /// </summary>
    private const int MaxSizeForBitmap = 512 * 1024 * 1024; // [B]

    public SketchupTextureExtractor(IFileSystemProvider fileSystemProvider,
        ICompanyDirectoryProvider companyDirectoryProvider)
    {
        _fileSystemProvider = fileSystemProvider;
        _pathToExportedTextures = Path.Combine(companyDirectoryProvider.GetCompanyDirectory(TempPath.GetTempPath()), "SketchupTextures");
    }

    public TextureSource ExtractTexture(IMaterial material, TextureSourceOption textureSourceOption,
        SketchupTextureType textureType)
    {
        var texture = material.GetMaterialTexture(textureType);
        // A supported extension combined with the FileContent option returns the file bytes
        // directly. With any other option, the encoding found is used only if pixel extraction
        // falls back to writing a file.
        if (TryGetSupportedBitmapEncoding(texture.FileName, out var bitmapEncoding))
        {
            if (textureSourceOption is TextureSourceOption.FileContent)
            {
                return ExtractAsFileContent(texture, bitmapEncoding);
            }
        }
        else
        {
            bitmapEncoding = DefaultBitmapEncoding;
        }

        return ExtractTexture(texture, material, bitmapEncoding, textureType);
    }

    public FileContentTextureSource ExtractTextureAsFileContent(IMaterial material, SketchupTextureType textureType)
    {
        var texture = material.GetMaterialTexture(textureType);
        if (!TryGetSupportedBitmapEncoding(texture.FileName, out var bitmapEncoding))
        {
            bitmapEncoding = DefaultBitmapEncoding;
        }

        return ExtractAsFileContent(texture, bitmapEncoding);
    }

    private static bool TryGetSupportedBitmapEncoding(string filename, out BitmapEncoding bitmapEncoding)
    {
        int extensionIndex = filename.LastIndexOf('.');
        // Only the text after the last dot counts, so "wall.tiles.png" gives ".png". Extensions
        // outside BMP, JPEG and PNG are reported as unsupported even when the helper recognises
        // them.
        var fileExtension = extensionIndex >= 0 ? filename[extensionIndex..] : string.Empty;
        if (BitmapEncodingHelper.TryGetFromFileExtension(fileExtension, out var encodingFromFile) &&
            SketchupSupportedBitmapEncodings.Contains(encodingFromFile))
        {
            bitmapEncoding = encodingFromFile;
            return true;
        }

        bitmapEncoding = default;
        return false;
    }

    private FileContentTextureSource ExtractAsFileContent(ITexture texture, BitmapEncoding bitmapEncoding)
    {
        _fileSystemProvider.CreateDirectory(_pathToExportedTextures);
        string tempPath = Path.Combine(_pathToExportedTextures, $"{Guid.NewGuid()}{bitmapEncoding.ToFileExtension()}");
        try
        {
            texture.Write(tempPath, overwrite: true);
            return new FileContentTextureSource
            {
                Content = _fileSystemProvider.ReadAllBytes(tempPath),
                ImageType = bitmapEncoding,
                FilenameHint = texture.FileName
            };
        }
        finally
        {
            // Runs whether writing or reading succeeded or threw, so the temporary file never
            // outlives the call.
            _fileSystemProvider.Delete(tempPath);
        }
    }

    private BitmapTextureSource ExtractAsBitmapFromFile(ITexture texture,
        BitmapEncoding bitmapEncoding)
    {
        _fileSystemProvider.CreateDirectory(_pathToExportedTextures);
        string tempPath = Path.Combine(_pathToExportedTextures, $"{Guid.NewGuid()}{bitmapEncoding.ToFileExtension()}");
        try
        {
            texture.Write(tempPath, overwrite: true);
            using var imageStream = _fileSystemProvider.OpenRead(tempPath);
            using var bitmap = BitmapTools.Load(imageStream);
            return bitmap.ToTextureSource(texture.FileName);
        }
        finally
        {
            _fileSystemProvider.Delete(tempPath);
        }
    }

    private TextureSource ExtractTexture(ITexture texture, IMaterial material,
        BitmapEncoding encoding, SketchupTextureType textureType)
    {
        bool sampleAlphaChannel = material.MaterialType is MaterialType.Colorize;

        // Only diffuse textures of Colorize materials are sampled with their alpha channel; every
        // other case asks for the image without it.
        var imageRep = textureType is SketchupTextureType.Diffuse
            ? texture.ImageRep(sampleAlphaChannel)
            : texture.ImageRep(false);

        int bitsPerPixel = imageRep.BitsPerPixel;
        int width = imageRep.Width;
        int height = imageRep.Height;
        int rowPadding = imageRep.RowPadding;

        // The long cast keeps the product from overflowing int before the comparison; bytes per
        // pixel come from integer division, so 24 bits count as 3.
        if ((long)width * height * (bitsPerPixel / 8) > MaxSizeForBitmap)
        {
            return ExtractAsFileContent(texture, encoding);
        }

        // A Colorize diffuse texture with material alpha below 1 and 32-bit pixels is decoded from
        // the written file instead of being taken from SketchUp's pixel data.
        if (textureType is SketchupTextureType.Diffuse && material.Alpha < 1 && bitsPerPixel == 32 && sampleAlphaChannel)
        {
            return ExtractAsBitmapFromFile(texture, encoding);
        }

        return ExtractAsBitmapFromSketchup(texture, encoding, imageRep, bitsPerPixel, width, height, rowPadding);
    }

    private TextureSource ExtractAsBitmapFromSketchup(ITexture texture, BitmapEncoding encoding, IImageRep imageRep, int bitsPerPixel, int width, int height, int rowPadding)
    {
        byte[] data;
        try
        {
            data = imageRep.GetData();
        }
        catch (RubyException)
        {
            // If the Ruby side throws while handing over the pixel data, the texture is returned
            // as file content instead.
            return ExtractAsFileContent(texture, encoding);
        }

        data = RemoveRowPadding(data, bitsPerPixel / 8, width, height, rowPadding);

        // On macOS, 24 and 32-bit data is labelled BGR and ABGR, and elsewhere RGB and RGBA; any
        // depth other than 8, 24 or 32 bits throws.
        PixelFormat pixelFormat = bitsPerPixel switch
        {
            8 => PixelFormat.Gray8,
            24 => OperatingSystem.IsMacOS() ? PixelFormat.BGR : PixelFormat.RGB,
            32 => OperatingSystem.IsMacOS() ? PixelFormat.ABGR : PixelFormat.RGBA,
            _ => throw new ArgumentOutOfRangeException(nameof(texture), $"Invalid bits per pixel: {bitsPerPixel}")
        };

        return new BitmapTextureSource
        {
            PixelFormat = pixelFormat,
            Bitmap = data,
            FilenameHint = texture.FileName,
            PixelHeight = height,
            PixelWidth = width
        };
    }

    private static byte[] RemoveRowPadding(byte[] data, int bytesPerPixel, int width, int height, int padding)
    {
        if (padding == 0)
            return data;

        // For a 3-pixel row at 24 bits with 3 padding bytes, each source row is 12 bytes long. Row
        // i is copied from offset 12*i to 9*i, keeping 9 bytes per row.
        int widthInBytes = bytesPerPixel * width;
        int paddedWidth = widthInBytes + padding;
        byte[] removedPadding = new byte[widthInBytes * height];
        for (int i = 0; i < height; i++)
        {
            Array.Copy(data, paddedWidth * i, removedPadding, widthInBytes * i, widthInBytes);
        }

        return removedPadding;
    }
}
