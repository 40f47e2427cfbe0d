/*
 * Wraps a host image as a drawing element and exposes its transformation, read on every access and
 * converted to a dmat4.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.RubyImpl.Geom;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

using GlmSharp;

internal class Image : DrawingElement, IImage {
    internal Image(RubyValue value) : base(value) { }
    public dmat4 Transformation => Geom.Transformation.ToMat(RubyApi.rb_funcallv(Value, IdTransformation));
    private static readonly RubyId IdTransformation = "transformation";
}
