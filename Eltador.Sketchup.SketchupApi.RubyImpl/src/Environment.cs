/*
 * Reads and writes a host environment's sun link, sun position and rotation directly on every
 * access. The sun position is converted between the host point and dvec3 through Point3D.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.RubyImpl.Geom;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;
using GlmSharp;

internal class Environment : Entity, IEnvironment {
    internal Environment(RubyValue value) : base(value) {
    }

    public bool LinkedSun {
        get => (bool) RubyApi.rb_funcallv(Value, "linked_sun?");
        set => RubyApi.rb_funcallv(Value, "linked_sun=", value);
    }

    public dvec3 LinkedSunPosition {
        get => Point3D.ToDvec(RubyApi.rb_funcallv(Value, "linked_sun_position"));
        // The dvec3 is converted back to a host point before it is assigned, so it round-trips
        // with the getter through Point3D.
        set => RubyApi.rb_funcallv(Value, "linked_sun_position=", Point3D.ToRuby(value));
    }

    public double Rotation {
        get => (double) RubyApi.rb_funcallv(Value, "rotation");
        set => RubyApi.rb_funcallv(Value, "rotation=", value);
    }
}
