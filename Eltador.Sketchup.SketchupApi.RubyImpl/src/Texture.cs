/*
 * Wraps a host texture, converting its physical size between the host's inches and managed meters.
 * Pixel sizes, file name and average color pass through unconverted. The RubyIds for the most used
 * methods are created once.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.UnitConversion;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal class Texture(RubyValue value) : Entity(value), ITexture
{
    private static readonly RubyId IdHeight = (RubyId)"height";
    private static readonly RubyId IdWidth = (RubyId)"width";
    private static readonly RubyId IdAverageColor = (RubyId)"average_color";
    private static readonly RubyId IdFilename = (RubyId)"filename";

    public void Write(string filename, bool colorize = false) =>
        RubyApi.rb_funcallv(Value, "write", filename, colorize);
    
    public IImageRep? ImageRep(bool colorize = false)
    {
        var repValue = RubyApi.rb_funcallv(Value, "image_rep", colorize);
        // ImageRep.Create decides whether a wrapper or null comes back.
        return RubyImpl.Sketchup.ImageRep.Create(repValue);
    }

    public double Height => LengthUnitConverter.InchToMeter((double)RubyApi.rb_funcallv(Value, IdHeight));
    public double Width => LengthUnitConverter.InchToMeter((double)RubyApi.rb_funcallv(Value, IdWidth));
    public int ImageHeight => (int)RubyApi.rb_funcallv(Value, "image_height");
    public int ImageWidth => (int)RubyApi.rb_funcallv(Value, "image_width");

    public void SetSize(double width, double height) {
        // Meters go out as inches in a [width, height] array, so a 1 m by 0.5 m size becomes about
        // [39.37, 19.69].
        var size = RubyValue.CreateArray(LengthUnitConverter.MeterToInch(width), LengthUnitConverter.MeterToInch(height));
        RubyApi.rb_funcallv(Value, "size=", size);
    }

    public string FileName => (string)RubyApi.rb_funcallv(Value, IdFilename);
    public GlmSharp.gvec4<byte> AverageColor => Color.ToGlm(RubyApi.rb_funcallv(Value, IdAverageColor));
}
