using Net.Codecrete.QrCodeGenerator;
using SkiaSharp;

namespace Eltador.ViewModels.Panorama;

/// <summary>Image helpers of the panorama views: the format a file name asks for, BMP writing, the QR code of a link.</summary>
public static class PanoramaUtils
{
    /// <summary>The encoding for the file's extension; JPEG for any other.</summary>
    public static SKEncodedImageFormat FilepathToFormat(string filepath) =>
        Path.GetExtension(filepath).ToLowerInvariant() switch
        {
            ".png" => SKEncodedImageFormat.Png,
            ".bmp" => SKEncodedImageFormat.Bmp,
            _ => SKEncodedImageFormat.Jpeg,
        };

    /// <summary>Writes 32-bit BGRA pixels (top row first) as a bottom-up BMP file.</summary>
    public static void WriteBmpToStream(Stream stream, byte[] pixels, int width, int height)
    {
        const int headerSize = 54;
        var rowSize = width * 4;
        using var writer = new BinaryWriter(stream, System.Text.Encoding.ASCII, leaveOpen: true);
        writer.Write((byte)'B');
        writer.Write((byte)'M');
        writer.Write(headerSize + rowSize * height);
        writer.Write(0);
        writer.Write(headerSize);
        writer.Write(40);
        writer.Write(width);
        writer.Write(height);
        writer.Write((short)1);
        writer.Write((short)32);
        writer.Write(0);
        writer.Write(rowSize * height);
        writer.Write(2835);
        writer.Write(2835);
        writer.Write(0);
        writer.Write(0);
        for (var row = height - 1; row >= 0; row--)
        {
            writer.Write(pixels, row * rowSize, rowSize);
        }
    }

    /// <summary>The QR code of <paramref name="text"/>, black on white, 8 pixels a module with a 4-module border.</summary>
    public static SKBitmap CreateQrCode(string text)
    {
        const int scale = 8, border = 4;
        var qrCode = QrCode.EncodeText(text, QrCode.Ecc.Medium);
        var size = (qrCode.Size + border * 2) * scale;
        var bitmap = new SKBitmap(new SKImageInfo(size, size, SKColorType.Bgra8888, SKAlphaType.Premul));
        using var canvas = new SKCanvas(bitmap);
        canvas.Clear(SKColors.White);
        using var paint = new SKPaint { Color = SKColors.Black };
        for (var y = 0; y < qrCode.Size; y++)
        {
            for (var x = 0; x < qrCode.Size; x++)
            {
                if (qrCode.GetModule(x, y))
                {
                    canvas.DrawRect((x + border) * scale, (y + border) * scale, scale, scale, paint);
                }
            }
        }
        return bitmap;
    }
}
