/*
 * Serves as the base wrapper for Ruby drawing elements and exposes visibility, layer, material,
 * bounds and the containing collection. Each value comes from a Ruby method call on the wrapped
 * value, and results are wrapped through Entity.Create or a new Entities.
 */
namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

using global::Eltador.Ruby;
using global::Eltador.Sketchup.SketchupApi.RubyImpl.Geom;
using global::Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;
using System;

internal class DrawingElement : Entity, IDrawingElement
{
    private static readonly RubyId IdVisible = (RubyId)"visible?";
    private static readonly RubyId IdLayer = (RubyId)"layer";
    private static readonly RubyId IdMaterial = (RubyId)"material";
    private static readonly RubyId IdParent = (RubyId)"parent";
    private static readonly RubyId IdModel = (RubyId)"model";

    internal DrawingElement(RubyValue value) : base(value)
    {
    }

    public bool IsVisible => (bool)RubyApi.rb_funcallv(Value, IdVisible);

    /// <summary>
    /// An element counts as top level when its Ruby parent is the same value as its model, compared
    /// by RubyValue equality.
    /// </summary>
    public bool IsTopLevel => RubyApi.rb_funcallv(Value, IdParent) == RubyApi.rb_funcallv(Value, IdModel);

    public ILayer Layer => Create<ILayer>(RubyApi.rb_funcallv(Value, IdLayer));

    /// <summary>
    /// The result is nullable because Create may return null for a value it cannot wrap.
    /// </summary>
    public IMaterial? Material => Create<IMaterial>(RubyApi.rb_funcallv(Value, IdMaterial));

    public Tuple<dvec3, dvec3> Bounds
    {
        get
        {
            var value = this.Value;
            var bounds = RubyApi.rb_funcallv(value, (RubyId)"bounds");
            // The bounds are returned as the min and max corners of the Ruby bounding box, with
            // each corner converted to a dvec3.
            var min = global::Eltador.Sketchup.SketchupApi.RubyImpl.Geom.Point3D.ToDvec(RubyApi.rb_funcallv(bounds, (RubyId)"min"));
            var max = global::Eltador.Sketchup.SketchupApi.RubyImpl.Geom.Point3D.ToDvec(RubyApi.rb_funcallv(bounds, (RubyId)"max"));
            return new Tuple<dvec3, dvec3>(min, max);
        }
    }

    /// <summary>
    /// This wraps the entities collection of the parent, which is the model's own collection when
    /// the element is top level.
    /// </summary>
    public IEntities Host => new Entities(RubyApi.rb_funcallv(RubyApi.rb_funcallv(Value, IdParent), (RubyId)"entities"));
}
