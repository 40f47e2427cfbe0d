/*
 * Builds Ruby Geom::Vector3d objects from dvec3 values, looking up the Ruby class only once, when
 * the type initializes.
 */
using Eltador.Ruby;
using static Eltador.Ruby.RubyApi;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Geom;

static class Vector3D
{
	static readonly RubyValue ThisClass;
	static Vector3D()
	{
		// Finds Vector3d inside the top-level Geom module.
		ThisClass = rb_const_get(rb_const_get(Object, (RubyId) nameof(Geom)), (RubyId) "Vector3d");
	}

	/// <summary>
	/// Passes x, y and z, in that order, as the three arguments to new.
	/// </summary>
	public static RubyValue ToRuby(dvec3 vector) => rb_funcallv(ThisClass, (RubyId) "new", (RubyValue) vector.x, (RubyValue) vector.y, (RubyValue) vector.z);
}
