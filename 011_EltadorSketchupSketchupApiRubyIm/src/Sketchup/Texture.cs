/*
 * Wraps a host texture, converting its physical size between the host's inches and managed meters
 * while leaving pixel sizes, file name and colour as the host reports them. It can write the image
 * to a file, give an image representation and change the physical size.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.UnitConversion;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

/// <summary>The C# implementation of a texture in SketchUp.</summary>
internal class Texture : Entity, ITexture {
    /// <summary>
    /// Method ids cached once for the getters that are called most often.
    /// </summary>
    private static readonly RubyId IdHeight = new("height");
    private static readonly RubyId IdWidth = new("width");
    private static readonly RubyId IdAverageColor = new("average_color");
    private static readonly RubyId IdFilename = new("filename");

    public Texture(RubyValue value) : base(value) { }

    /// <inheritdoc />
    public void Write(string filename, bool colorize = false) {
        RubyApi.rb_funcallv(Value, "write", filename, colorize);
    }

    /// <inheritdoc />
    public IImageRep ImageRep(bool colorize = false) {
        // The ImageRep.Create factory wraps the Ruby image representation.
        return RubyImpl.Sketchup.ImageRep.Create(RubyApi.rb_funcallv(Value, "image_rep", colorize));
    }

    /// <inheritdoc />
    public double Height => LengthUnitConverter.InchToMeter((double)RubyApi.rb_funcallv(Value, IdHeight));

    /// <inheritdoc />
    public double Width => LengthUnitConverter.InchToMeter((double)RubyApi.rb_funcallv(Value, IdWidth));
    /// <inheritdoc />
    public int ImageHeight => (int)RubyApi.rb_funcallv(Value, "image_height");

    /// <inheritdoc />
    public int ImageWidth => (int)RubyApi.rb_funcallv(Value, "image_width");

    /// <inheritdoc />
    public void SetSize(double width, double height) {
        // Meters are converted to inches and sent as a two-element array [width, height], so
        // 0.0254 m by 0.0508 m becomes [1, 2].
        RubyValue point = RubyValue.CreateArray(LengthUnitConverter.MeterToInch(width),
            LengthUnitConverter.MeterToInch(height));

        RubyApi.rb_funcallv(Value, "size=", point);
    }

    /// <inheritdoc />
    public string FileName => (string)RubyApi.rb_funcallv(Value, IdFilename);

    /// <inheritdoc />
    public gvec4<byte> AverageColor => Color.ToGlm(RubyApi.rb_funcallv(Value, IdAverageColor));

    /// <summary>Create a <see cref="ITexture" /> based on <paramref name="value" />.</summary>
    /// <param name="value">Ruby instance.</param>
    /// <returns> The newly created instance or <c>null</c> is the <paramref name="value" /> is <c>null</c>.</returns>
    public static ITexture Create(RubyValue value) {
        // A nil value gives null instead of a wrapper around nil.
        if (value == RubyValue.Nil)
            return null;
        return new Texture(value);
    }
}
