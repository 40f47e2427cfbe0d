/*
 * Wraps a host picked-input-point object as a thin proxy. Every property and method forwards one
 * call to the Ruby object in Value and converts the reply: points go through Point3D to dvec3,
 * transformations to dmat4, and entities through Entity.Create. Nothing is cached, so each read is
 * a fresh call into the runtime.
 */
using GlmSharp;

using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Sketchup.SketchupApi.RubyImpl.Geom;
using Point = Eltador.Sketchup.SketchupApi.RubyImpl.Geom.Point3D;
namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

public class InputPoint : RubyInstance, IInputPoint
{
	public bool NeedsDisplay => RubyApi.rb_funcallv(Value, "display?");

	public IEdge Edge => Entity.Create<IEdge>(RubyApi.rb_funcallv(Value, "edge"));

	public IFace Face => Entity.Create<IFace>(RubyApi.rb_funcallv(Value, "face"));

	public dvec3 Position => Point.ToDvec(RubyApi.rb_funcallv(Value, "position"));

	public string ToolTip => RubyApi.rb_funcallv(Value, "tooltip");

	public dmat4 Transformation => Geom.Transformation.ToMat(RubyApi.rb_funcallv(Value, "transformation"));

	public bool IsValid => RubyApi.rb_funcallv(Value, "valid?");

	public IEntity Vertex => Entity.Create<IEntity>(RubyApi.rb_funcallv(Value, "vertex"));

    public InputPoint(RubyValue value) : base(value) { }

	public void Clear() => RubyApi.rb_funcallv(Value, "clear");

	public void CopyFrom(IInputPoint source) => RubyApi.rb_funcallv(Value, "copy!", ((IRubyInstance)source).Value);

	public int DegreesOfFreedom() => RubyApi.rb_funcallv(Value, "degrees_of_freedom");

	public int Depth() => RubyApi.rb_funcallv(Value, "depth");

	public void Draw(IView view) => RubyApi.rb_funcallv(Value, "draw", ((IRubyInstance)view).Value);

	/// <summary>
	/// A null other sends the three-argument pick; otherwise other's Ruby value is appended as a
	/// fourth argument. Both view and other must implement IRubyInstance, or the cast throws.
	/// </summary>
	public bool Pick(IView view, int x, int y, IInputPoint other) =>
		other == null ?
		RubyApi.rb_funcallv(Value, "pick", ((IRubyInstance)view).Value, x, y) :
		RubyApi.rb_funcallv(Value, "pick", ((IRubyInstance)view).Value, x, y, ((IRubyInstance)other).Value);

	public void Initialize(dvec3 point) => RubyApi.rb_funcallv(Value, "initialize", Point.ToRuby(point));
}
