/*
 * Copies a component's native behaviour flags into managed properties. The base is built with no
 * model, no handle and no parent.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public class NativeBehavior : NativeEntity, IBehavior
{
    public NativeBehavior(
        SUComponentBehavior behavior)
        : base(null, default, null)
    {
        AlwaysFaceCamera = behavior.AlwaysFaceCamera;
        ShadowsFaceSun = behavior.ShadowsFaceSun;
        // The cast goes through int, so the native mask bits carry over to ScaleMask unchanged by
        // numeric value.
        NoScaleMask = (ScaleMask)(int)behavior.NoScaleMask;
    }

    public bool AlwaysFaceCamera { get; set; }

    public bool ShadowsFaceSun { get; }

    public ScaleMask NoScaleMask { get; set; }
}
