/*
 * Reads and sets one component behaviour, namely camera facing, shadow facing and the no-scale
 * mask, through Ruby calls.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;


class Behavior : Entity, IBehavior
{
    /// <summary>
    /// Getter ids are built once and reused across calls.
    /// </summary>
    private static readonly RubyId IdAlwaysFaceCamera = "always_face_camera?";
    private static readonly RubyId IdShadowsFaceSun = "shadows_face_sun?";

    public Behavior(RubyValue value) : base(value)
    {
    }

    #region Properties

    public bool AlwaysFaceCamera
    {
        get => (bool)RubyApi.rb_funcallv(Value, IdAlwaysFaceCamera);
        set => RubyApi.rb_funcallv(Value, "always_face_camera=", (RubyValue)value);
    }

    public bool ShadowsFaceSun => (bool)RubyApi.rb_funcallv(Value, IdShadowsFaceSun);

    public ScaleMask NoScaleMask
    {
        // The Ruby result goes through int before becoming a ScaleMask; the setter reverses this
        // path.
        get => (ScaleMask)(int)RubyApi.rb_funcallv(Value, "no_scale_mask?");
        set => RubyApi.rb_funcallv(Value, "no_scale_mask=", (RubyValue)(int)value);
    }

    #endregion
}
