/*
 * Converts between Ruby Sketchup::Color values and GlmSharp byte RGBA vectors.
 */
using Eltador.Ruby;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;


static class Color
{
    static Color()
    {
        ThisClass =
            RubyApi.rb_const_get(RubyApi.rb_const_get(RubyApi.Object, "Sketchup"), "Color");
    }

    #region Conversion

    public static gvec4<byte> ToGlm(RubyValue value)
    {
        // Each channel comes back as an int and is narrowed to byte.
        byte a = (byte)(int)RubyApi.rb_funcallv(value, "alpha");
        byte r = (byte)(int)RubyApi.rb_funcallv(value, "red");
        byte g = (byte)(int)RubyApi.rb_funcallv(value, "green");
        byte b = (byte)(int)RubyApi.rb_funcallv(value, "blue");
        return new gvec4<byte>(r, g, b, a);
    }

    public static RubyValue ToRuby(gvec4<byte> color)
    {
        // Channels go to Color.new in r, g, b, a order, e.g. (255, 0, 0, 128) becomes
        // Color.new(255, 0, 0, 128).
        return RubyApi.rb_funcallv(ThisClass, "new", (RubyValue)(int)color.r, (RubyValue)(int)color.g,
            (RubyValue)(int)color.b, (RubyValue)(int)color.a);
    }

    #endregion
    
    private static readonly RubyValue ThisClass;
}
