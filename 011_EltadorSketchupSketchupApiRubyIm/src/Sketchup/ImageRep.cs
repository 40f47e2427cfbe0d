/*
 * Wraps an image representation and reads its size, bit depth, row padding and raw data from Ruby
 * on each call.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal class ImageRep : RubyInstance, IImageRep
    {
        private ImageRep(RubyValue value) : base(value) { 
        }

        /// <summary>
        /// The constructor is private, so wrappers are made only here, where a nil value yields
        /// null instead of a wrapper around nil.
        /// </summary>
        static public IImageRep Create(RubyValue value)
        {
            return value == RubyValue.Nil ? null : new ImageRep(value);
        }

        public int BitsPerPixel => (int)this.Value.Funcall("bits_per_pixel");

        public int Height => (int)Value.Funcall("height");

        public int Width => (int)Value.Funcall("width");

        public int RowPadding => (int)Value.Funcall("row_padding");

        public byte[] GetData()
        {
            return Value.Funcall("data").AsRawByteString();
        }
    }
}
