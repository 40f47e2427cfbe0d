/*
 * Copies texture pixels into managed memory. CreateImageRep makes an empty native image and fills
 * it from a texture, either plain or colorized. The private constructor then reads the image's
 * size, bit depth, row padding and raw bytes, and the native image is released in the finally
 * block. After that the object holds only managed copies, so it needs no disposal, and GetData
 * hands back the same array every time.
 */
using System.Runtime.InteropServices;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeImageRep : IImageRep {
  [LibraryImport("SketchUpAPI", EntryPoint = "SUImageRepCreate")]
  private static partial SUResult Create(out ImageRepRef image);

  [LibraryImport("SketchUpAPI", EntryPoint = "SUImageRepRelease")]
  private static partial SUResult Release(ref ImageRepRef image);

  [LibraryImport("SketchUpAPI", EntryPoint = "SUImageRepGetPixelDimensions")]
  private static partial SUResult GetPixelDimensions(ImageRepRef image, out long width, out long height);

  [LibraryImport("SketchUpAPI", EntryPoint = "SUImageRepGetDataSize")]
  private static partial SUResult GetDataSize(ImageRepRef image, out long dataSize, out long bitsPerPixel);

  [LibraryImport("SketchUpAPI", EntryPoint = "SUImageRepGetRowPadding")]
  private static partial SUResult GetRowPadding(ImageRepRef image, out long rowPadding);

  [LibraryImport("SketchUpAPI", EntryPoint = "SUImageRepGetData")]
  private static partial SUResult GetData(ImageRepRef image, long dataSize, [Out] byte[] pixelData);

  [LibraryImport("SketchUpAPI", EntryPoint = "SUTextureGetImageRep")]
  private static partial SUResult TextureGetImageRep(NativeTexture.TextureRef texture, ref ImageRepRef image);

  [LibraryImport("SketchUpAPI", EntryPoint = "SUTextureGetColorizedImageRep")]
  private static partial SUResult TextureGetColorizedImageRep(NativeTexture.TextureRef texture,
    ref ImageRepRef imageRep);

  private readonly byte[] _data;

  private NativeImageRep(ImageRepRef handle) {
    GetPixelDimensions(handle, out var w, out var h);
    Width = (int)w;
    Height = (int)h;
    GetDataSize(handle, out var d, out var bpp);
    BitsPerPixel = (int)bpp;
    GetRowPadding(handle, out var rp);
    RowPadding = (int)rp;
    // The buffer length is the reported data size, and that same length is passed to GetData, so
    // the native copy fills exactly this array.
    var data = new byte[d];
    GetData(handle, d, data);
    _data = data;
  }

  public int BitsPerPixel { get; }

  public int Height { get; }

  public int Width { get; }

  public int RowPadding { get; }

  /// <summary>
  /// Callers receive the cached array itself, so any changes they make to it show up in later
  /// calls.
  /// </summary>
  public byte[] GetData() {
    return _data;
  }

  private readonly struct ImageRepRef {
    public nint Handle { get; init; }
  }

  public static NativeImageRep CreateImageRep(NativeTexture.TextureRef texture, bool colorize) {
    Create(out var imageRef);
    try {
      if (colorize) {
        TextureGetColorizedImageRep(texture, ref imageRef);
      }
      else {
        TextureGetImageRep(texture, ref imageRef);
      }

      return new NativeImageRep(imageRef);
    }
    finally {
      // Release runs even when a read throws. By then a successful constructor has already copied
      // everything, so the returned object never touches the released native image.
      Release(ref imageRef);
    }
  }
}
