/*
 * Wraps a host image representation, which is not an entity, so it has its own Create. The pixel
 * size, dimensions, row padding and raw bytes are each read from the host on request.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal class ImageRep : RubyInstance, IImageRep {
    private ImageRep(RubyValue value) : base(value) {
        
    }
    /// <summary>
    /// Returns null for nil and a wrapper for anything else. There is no deleted check, unlike
    /// Entity.Create.
    /// </summary>
    public static IImageRep Create(RubyValue value) {
        if (value != RubyValue.Nil) {
            return new ImageRep(value);
        }
        return null;
    }


    public int BitsPerPixel => (int)RubyApi.rb_funcallv(Value, "bits_per_pixel");
    
    public int Height => (int) RubyApi.rb_funcallv(Value, "height");

    public int Width => (int) RubyApi.rb_funcallv(Value, "width");

    /// <summary>
    /// Rows may carry padding bytes, so a reader must step by the padded row length, not by width
    /// times bytes per pixel alone.
    /// </summary>
    public int RowPadding => (int) RubyApi.rb_funcallv(Value, "row_padding");

    public byte[] GetData() {
        // Copies the host's data string out as raw bytes.
        return RubyApi.rb_funcallv(Value, "data").AsRawByteString();
    }
}
