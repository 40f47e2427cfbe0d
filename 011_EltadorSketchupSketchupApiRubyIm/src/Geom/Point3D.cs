/*
 * Converts between GlmSharp dvec3 and Geom::Point3d. The static constructor looks up the Ruby
 * class and the to_a id once, and ToRuby and ToDvec reuse them on every conversion.
 */
using Eltador.Ruby;
using GlmSharp;
using System;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Geom;

internal static class Point3D
{
    static readonly RubyId IdToArray;

    static readonly RubyValue ThisClass;

    static Point3D()
    {
        IdToArray = new RubyId("to_a");

        ThisClass = RubyApi.rb_const_get(RubyApi.rb_const_get(
                                             RubyApi.Object, new RubyId("Geom")), new RubyId("Point3d"));
    }

    public static RubyValue ToRuby(dvec3 point)
    {
        return RubyApi.rb_funcallv(ThisClass, new RubyId("new"), point.x, point.y, point.z);
    }

    public static dvec3 ToDvec(RubyValue value)
    {
        var array = (RubyValue[])RubyApi.rb_funcallv(value, IdToArray);
        // to_a gives [x, y, z]; elements beyond the first three are ignored.
        return new dvec3((double)array[0], (double)array[1], (double)array[2]);
    }
}
