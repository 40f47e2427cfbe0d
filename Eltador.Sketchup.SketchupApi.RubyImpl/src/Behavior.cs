/*
 * Wraps a component behavior: camera facing, sun-facing shadows, and the no-scale mask.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

class Behavior : Entity, IBehavior
{
    internal Behavior(RubyValue value) : base(value)
    {
    }
    public bool AlwaysFaceCamera
    {
        // Getters pass cached RubyId values, while the setters pass plain method-name strings.
        get => (bool)RubyApi.rb_funcallv(Value, IdAlwaysFaceCamera);
        set => RubyApi.rb_funcallv(Value, "always_face_camera=", value);
    }

    public bool ShadowsFaceSun => (bool)RubyApi.rb_funcallv(Value, IdShadowsFaceSun);

    public ScaleMask NoScaleMask
    {
        // The mask comes back from Ruby as an integer and is cast directly to ScaleMask. The
        // setter sends the enum as an int.
        get => (ScaleMask)(int)RubyApi.rb_funcallv(Value, "no_scale_mask?");
        set => RubyApi.rb_funcallv(Value, "no_scale_mask=", (int)value);
    }

    static readonly RubyId IdAlwaysFaceCamera = "always_face_camera?";
    static readonly RubyId IdShadowsFaceSun = "shadows_face_sun?";
}
