/*
 * Wraps a material's native texture. It reads the pixel dimensions and scale once at construction
 * and derives a tile size from the scale. The file name, image data and file export are fetched
 * from the handle on demand. SetSize can override the tile size, but only on this managed object.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using GlmSharp;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeTexture : NativeEntity, ITexture
{
    #region Helper Types

    public readonly struct TextureRef
    {
        public IntPtr Handle { get; init; }
    }

    #endregion

    #region P/Invoke

    [DllImport("SketchUpAPI", EntryPoint = "SUTextureToEntity", ExactSpelling = true)]
    private static extern NativeEntity.EntityRef ToEntity(TextureRef texture);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUTextureGetDimensions")]
    private static partial SUResult GetDimensions(TextureRef texture, out long width, out long height, out double sScale, out double tScale);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUTextureGetFileName")]
    private static partial SUResult GetFileName(TextureRef texture, [MarshalUsing(typeof(StringRefMarshaller))] ref string fileName);

    #endregion

    private readonly TextureRef _handle;

    /// <summary>
    /// The base entity reference is derived from the texture handle through ToEntity.
    /// </summary>
    public NativeTexture(NativeSketchupModel model, TextureRef handle, IMaterial parent) : base(model, ToEntity(handle), parent)
    {
        _handle = handle;
        GetDimensions(handle, out var width, out var height, out var sScale, out var tScale);
        // Each size is the constant divided by the scale, so an sScale of 0.5 gives a Width of
        // 0.0508; a scale of zero gives infinity.
        Width = 0.0254 / sScale;
        Height = 0.0254 / tScale;

        // The native 64-bit dimensions are narrowed to int.
        ImageWidth = (int)width;
        ImageHeight = (int)height;
        // A fixed opaque white, not computed from the image.
        AverageColor = new gvec4<byte>(255, 255, 255, 255);
    }

    public double Height { get; private set; }

    public double Width { get; private set; }

    public int ImageHeight { get; }

    public int ImageWidth { get; }

    /// <summary>
    /// Changes only the managed values; the native texture keeps its own scale.
    /// </summary>
    public void SetSize(double width, double height)
    {
        Width = width;
        Height = height;
    }

    public string FileName
    {
        get
        {
            // StringRefMarshaller turns the null start value into an empty native string, the call
            // fills it, and the marshaller converts it back and releases it.
            string? result = null;
            GetFileName(_handle, ref result);
            return result!;
        }
    }

    public gvec4<byte> AverageColor { get; }

    /// <summary>
    /// colorize is ignored here; only ImageRep passes it on.
    /// </summary>
    public void Write(string filename, bool colorize = false)
    {
        WriteToFile(_handle, filename);
    }

    public IImageRep ImageRep(bool colorize = false)
    {
        return NativeImageRep.CreateImageRep(_handle, colorize);
    }
}
