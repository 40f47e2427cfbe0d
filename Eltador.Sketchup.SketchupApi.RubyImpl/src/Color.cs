/*
 * Converts colours between Ruby Sketchup::Color objects and GlmSharp byte vectors, with components
 * in r, g, b, a order.
 */
using Eltador.Ruby;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

static class Color
{
    static readonly RubyValue ThisClass = RubyApi.rb_const_get(RubyApi.rb_const_get(RubyApi.Object, "Sketchup"), "Color");

    public static GlmSharp.gvec4<byte> ToGlm(this RubyValue value)
    {
        // Each channel is read from Ruby as an int and narrowed to a byte. Alpha is read first but
        // is stored last in the vector.
        byte a = (byte)(int)RubyApi.rb_funcallv(value, "alpha");
        byte r = (byte)(int)RubyApi.rb_funcallv(value, "red");
        byte g = (byte)(int)RubyApi.rb_funcallv(value, "green");
        byte b = (byte)(int)RubyApi.rb_funcallv(value, "blue");
        return new GlmSharp.gvec4<byte>(r, g, b, a);
    }

    public static RubyValue ToRuby(this GlmSharp.gvec4<byte> color)
    {
        // Each byte is widened to int before the call, so Color.new receives four integers from 0
        // to 255.
        return RubyApi.rb_funcallv(ThisClass, "new", (int)color.r, (int)color.g, (int)color.b, (int)color.a);
    }
}
