/*
 * Builds a Ruby Geom::Vector3d from a GlmSharp dvec3 by calling the class's new with x, y, z.
 */
using Eltador.Ruby;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Geom;

internal static class Vector3D {
  /// <summary>
  /// Looked up once at type initialization and reused by every conversion.
  /// </summary>
  private static readonly RubyValue ThisClass = RubyApi.rb_const_get(RubyApi.rb_const_get(RubyApi.Object, "Geom"), "Vector3d");

  public static RubyValue ToRuby(GlmSharp.dvec3 vector) {
    return RubyApi.rb_funcallv(ThisClass, "new", vector.x, vector.y, vector.z);
  }
}
