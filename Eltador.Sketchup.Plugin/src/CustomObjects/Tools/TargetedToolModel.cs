/*
 * Holds the edit state for an object aimed from a center at a target. Until it is initialized from
 * an existing transformation, the result is built fresh from the center and the aim direction, or
 * points straight down when there is no target. Once initialized, it rotates the stored
 * transformation so that its Z axis follows the new center-to-target direction, keeping the rest
 * of its orientation, and can spin it about that direction. Moving either handle point changes the
 * result on the next call, and Move reinitializes everything.
 */
using System.Collections.Generic;
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools
{
    public class TargetedToolModel : ToolBaseModel
    {
        private dmat4? _oldTransformation;

        public dvec3? Center { get; set; }
        public dvec3? Target { get; set; }
        public double CenterTargetRotationAngle { get; set; }

        public override bool IsValid => Center.HasValue;

        public override dmat4 GetCurrentTransformation()
        {
            if (Center.HasValue)
            {
                var center = Center.Value;
                if (Target.HasValue)
                {
                    var target = Target.Value;
                    if (!_oldTransformation.HasValue)
                    {
                        return Calculator.ArbitraryTransformationFromCenterUp(center, target - center);
                    }
                    else
                    {
                        var oldTransformation = _oldTransformation.Value;
                        // The stored local Z axis is the old aim direction, the same axis
                        // InitializeFromTransformation uses to derive the target.
                        var up = (oldTransformation * dvec4.UnitZ).xyz;
                        var oldCenter = oldTransformation.Column3.xyz;
                        var dir = target - center;
                        // The cross product is the axis of the shortest rotation from the old aim
                        // to the new one; below 1e-5 radians the directions are treated as aligned
                        // and no rotation is applied.
                        var axis = dvec3.Cross(up, dir);
                        var angle = ToolUtils.GetAngleBetween(up, dir);
                        dmat4 rotation = angle > 1e-5 ? dmat4.Rotate(angle, axis) : dmat4.Identity;
                    
                        //Turn along centertarget-axis when yawangle is given
                        dmat4 yawRotation = dmat4.Identity;
                        if (!CenterTargetRotationAngle.Equals(0))
                        {
                            // Spin about the aim direction, driven by the rectangular light's
                            // rotation handle.
                            yawRotation = dmat4.Rotate(CenterTargetRotationAngle, dir);
                        }
                    
                        // Read right to left: apply the stored transformation, move its old center
                        // to the origin, re-aim, spin, then place at the current center.
                        return dmat4.Translate(center) 
                               * yawRotation
                               * rotation
                               * dmat4.Translate(-oldCenter)
                               * oldTransformation;
                    }
                }
                // With no target the object aims straight down.
                return Calculator.ArbitraryTransformationFromCenterUp(center, -dvec3.UnitZ);
            }
            return dmat4.Identity;
        }

        public override void InitializeFromTransformation(IModel model, dmat4 transformation)
        {
            _oldTransformation = transformation;
            Center = transformation.Column3.xyz;
            // Derives Target from the center and the local Z axis, so the target handle agrees
            // with the stored orientation.
            Target = ToolUtils.GetTargetFromDirection(model, Center.Value, (transformation * dvec4.UnitZ).xyz);
            // The spin is relative to the stored transformation, so it starts again from zero.
            CenterTargetRotationAngle = 0;
        }

        public void Move(IModel model, dmat4 transformation)
        {
            InitializeFromTransformation(model, transformation);
        }

        public override IEnumerable<ToolAction> GetActions(ISketchup sketchup, ISketchupFactory sketchupFactory)
        {
            yield return new MovePointAction(sketchup, sketchupFactory, () => Center, x => Center = x);
            yield return new MovePointAction(sketchup, sketchupFactory, () => Target, x => Target = x);
        }
    }
}
