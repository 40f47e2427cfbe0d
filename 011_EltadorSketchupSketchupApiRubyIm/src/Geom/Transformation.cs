/*
 * Converts between GlmSharp dmat4 and Geom::Transformation. ToRuby passes the 16 matrix values to
 * Transformation.new, and ToMat reads them back through to_a, dividing by the last element so the
 * homogeneous scale is 1.
 */
using Eltador.Ruby;
using GlmSharp;
using System;
using System.Linq;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Geom;

internal static class Transformation
{
    static readonly RubyId IdToArray;

    static readonly RubyValue ThisClass;

    static Transformation()
    {
        IdToArray = new RubyId("to_a");

        ThisClass = RubyApi.rb_const_get(RubyApi.rb_const_get(
                                             RubyApi.Object, new RubyId("Geom")), new RubyId("Transformation"));
    }

    public static RubyValue ToRuby(dmat4 transformation)
    {
        // The 16 values are sent in the order ToArray yields them, which Transformation.new takes
        // as its matrix layout.
        var array = RubyValue.CreateArray(transformation.ToArray(), x => x);
        return RubyApi.rb_funcallv(ThisClass, new RubyId("new"), array);
    }

    public static dmat4 ToMat(RubyValue value)
    {
        var array = (RubyValue[])RubyApi.rb_funcallv(value, IdToArray);
        // The last element is the homogeneous scale; with a value of 2 every element is halved,
        // and a value of 0 would produce infinities.
        var scale = (double)array[15];
        var doubles = Array.ConvertAll(array, x => (double)x / scale);
        // The final element is set to exactly 1 instead of using the divided value, which avoids
        // rounding drift.
        return new dmat4(
            doubles[0], doubles[1], doubles[2], doubles[3],
            doubles[4], doubles[5], doubles[6], doubles[7],
            doubles[8], doubles[9], doubles[10], doubles[11],
            doubles[12], doubles[13], doubles[14], 1d);
    }
}
