/*
 * Holds the edit state for an object that can be moved and rotated about its own axes: a center
 * plus yaw and roll angles applied on top of the transformation captured at initialization.
 * GetCurrentTransformation rebuilds the result from that stored transformation on every call, so
 * the angles are always relative to it. Move and InitializeFromTransformation replace the stored
 * transformation and reset both angles to zero.
 */
using System.Collections.Generic;
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools
{
    public class RotatedToolModel: ToolBaseModel
    {
        private dmat4 _oldTransformation  = dmat4.Identity;
    
        public dvec3? Center { get; set; }
        public double YawAngle { get; set; }
        public double RollAngle { get; set; }

        public override bool IsValid => Center.HasValue;

        public override dmat4 GetCurrentTransformation()
        {
            if (Center.HasValue)
            {
                var center = Center.Value;

                // Rotate roll around X axes
                var roll = dmat4.Identity;
                if (!RollAngle.Equals(0))
                {
                    // The roll axis is the stored transformation's local X axis; w = 0 leaves its
                    // translation out.
                    var axisV = (_oldTransformation  * dvec4.UnitX).xyz;
                    roll = dmat4.Rotate(RollAngle, axisV);
                }

                // Rotate yaw around Z axes
                var yaw = dmat4.Identity;
                if (!YawAngle.Equals(0))
                {
                    var axisU = (_oldTransformation  * dvec4.UnitZ).xyz;
                    yaw = dmat4.Rotate(YawAngle, axisU);
                }

                // Read right to left: apply the stored transformation, move its origin back to
                // zero, yaw, then roll about axes through the origin, then translate to Center, so
                // the object turns in place at its current position.
                return dmat4.Translate(center)
                       * roll
                       * yaw
                       * dmat4.Translate(-(_oldTransformation  * dvec4.UnitW).xyz)
                       * _oldTransformation ;
            }

            return dmat4.Identity;
        }

        public override void InitializeFromTransformation(IModel model, dmat4 transformation)
        {
            _oldTransformation = transformation;
            // Column 3 holds the translation, so the center starts where the object is.
            Center = transformation.Column3.xyz;          
            RollAngle = YawAngle = 0;
        }

        public void Move(IModel model, dmat4 transformation)
        {
            InitializeFromTransformation(model, transformation);
        }

        public override IEnumerable<ToolAction> GetActions(ISketchup sketchup, ISketchupFactory sketchupFactory)
        {
            yield return new MovePointAction(sketchup, sketchupFactory, () => Center, x => Center = x);
        }
    }
}
