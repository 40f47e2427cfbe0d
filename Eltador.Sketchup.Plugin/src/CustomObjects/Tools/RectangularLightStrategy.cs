/*
 * Supplies the editing behaviour for a rectangular light: a flat two-triangle proxy quad sized
 * from the light's width and length and, once a target point exists, a frustum preview placed by
 * the current transformation of the TargetedToolModel. Sizes are stored in meters in Data and
 * converted to inches for geometry and handles. The resize handles write meters back and then call
 * Model.Move with the transformation they return, which reinitializes the model from it. Without a
 * target, extents and drawing fall back to the base class's transformed proxy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eltador.Cad.CustomObjects;
using Eltador.ExtensionMethods;
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.UnitConversion;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools
{
    public class RectangularLightStrategy(CustomObjectSerializer customObjectSerializer)
        : GenericLightStrategy<RectangularLight, TargetedToolModel>(customObjectSerializer)
    {
        protected override string NameForDefinition => "Eltador.RectangularLight";
    
        /// <summary>
        /// Floor in inches for the proxy quad only, so a tiny light still shows a visible quad;
        /// e.g. a width of 0.01 m (about 0.39 in) becomes a 2 in side, while the frustum keeps the
        /// real size.
        /// </summary>
        private const double MinLength = 2;
        /// <summary>
        /// The resize handles work in inches, so the 0.01 m to 3 m range is converted once here.
        /// </summary>
        private static readonly double MinLightSize = LengthUnitConverter.MeterToInch(0.01);
        private static readonly double MaxLightSize = LengthUnitConverter.MeterToInch(3);

        public override IEnumerable<ToolAction> CreateAdditionalEditTools(ISketchup sketchup, ISketchupFactory sketchupFactory)
        {
            // Length handle along local Y; the dragged size comes back in inches and is stored in
            // meters, then the model is reinitialized from the transformation the action passes
            // back, so its angle resets to zero.
            yield return new ResizeAction(() => Model.GetCurrentTransformation(), () => LengthUnitConverter.MeterToInch(Data.Length), dvec3.UnitY, MinLightSize, MaxLightSize, (transformation, size) =>
            {
                Data = Data with { Length = LengthUnitConverter.InchToMeter(size) };
                Model.Move(sketchup.ActiveModel, transformation);
            });
            // Width handle along local X, matching the quad's X half-width.
            yield return new ResizeAction(() => Model.GetCurrentTransformation(), () => LengthUnitConverter.MeterToInch(Data.Width), dvec3.UnitX, MinLightSize, MaxLightSize, (transformation, size) =>
            {
                Data = Data with { Width = LengthUnitConverter.InchToMeter(size) };
                Model.Move(sketchup.ActiveModel, transformation);
            });
            // Rotation handle on local Y, beyond the light's edge, whose angle feeds
            // CenterTargetRotationAngle, which the model applies as a spin around the
            // center-to-target direction.
            yield return new RotationAction(() => Model.GetCurrentTransformation(), () => dvec3.UnitY * CalculateTargetRectancleDistance(LengthUnitConverter.MeterToInch(Data.Length)), () => Model.CenterTargetRotationAngle, angle => Model.CenterTargetRotationAngle = angle);
        }

        /// <summary>
        /// Calculates the distance of the extra point of the RectangularLight to allow rotation of the RectangularLight's normal
        /// </summary>
        internal static double CalculateTargetRectancleDistance(double length)
        {
            const double minDistance = 15;
            const int factor = 4;

            // A quarter of the length, but never under 15: a length of 100 gives 25, a length of
            // 40 gives 10 and is raised to 15.
            return Math.Max(length / factor, minDistance);
        }

        public override CombinedVertexIndexBuffer CreateProxyGeometry()
        {
            // X spans the width and Y spans the length, the same axes the resize handles use.
            var widthInInch = Math.Max(LengthUnitConverter.MeterToInch(Data.Width), MinLength);
            var heightInInch = Math.Max(LengthUnitConverter.MeterToInch(Data.Length), MinLength);

            var halfWidth = widthInInch / 2;
            var halfHeight = heightInInch / 2;

            // Corners of a quad centered on the origin in the z = 0 plane; indices 0-1-3 and 0-3-2
            // split it along the diagonal from corner 0 to corner 3.
            var vertices = new dvec3[]
            {
                new(-halfWidth, -halfHeight, 0),
                new(halfWidth, -halfHeight, 0),
                new(-halfWidth, halfHeight, 0),
                new(halfWidth, halfHeight, 0)
            };
            var indices = new[]
            {
                0, 1, 3,
                0, 3, 2
            };
            return new CombinedVertexIndexBuffer
            {
                Vertices = vertices,
                Indices = indices
            };
        }

        public override BoundingBox GetToolExtents()
        {
            if (Model.Target.HasValue)
            {
                // Only the length of this vector is used, as the frustum depth; the orientation
                // comes from the transformation. Center is assumed to be set whenever Target is.
                var diff = Model.Target.Value - Model.Center!.Value;

                dmat4 transformation = Model.GetCurrentTransformation();
                dvec3[] triangles = ToolUtils.CreateFrustumTriangles(LengthUnitConverter.MeterToInch(Data.Width), LengthUnitConverter.MeterToInch(Data.Length), diff.Length);
                return BoundingBox.Create(transformation, triangles);
            }
            return GetTransformedProxyExtents();
        }

        public override void DrawTool(IView view)
        {
            if (Model.Target.HasValue)
            {
                dvec3 center = Model.Center!.Value;
                dvec3 target = Model.Target.Value;
                // Dash-dot line from the light to its target.
                view.SetColorFromLine(center, target);
                view.SetLineStipple(LineStipplePattern.Dashdot);
                view.SetLineWidth(1);
                view.DrawLine(center, target);

                var transformation = Model.GetCurrentTransformation();
                var diff = target - center;

                // Frustum outline built in local space and mapped with w = 1 so the
                // transformation's translation applies.
                dvec3[] lineCoordinates = [.. ToolUtils.CreateFrustumPolyLine(LengthUnitConverter.MeterToInch(Data.Width), LengthUnitConverter.MeterToInch(Data.Length), diff.Length).Select(x => (transformation * new dvec4(x, 1)).xyz)];
                view.SetLineStipple(LineStipplePattern.Dashdot);
                view.SetDrawingColor(ToolUtils.HighlightEdgeColor);
                view.DrawPolyline(lineCoordinates);

                // The same frustum as filled triangles in the highlight colour.
                dvec3[] triangleCoordinates = [.. ToolUtils.CreateFrustumTriangles(LengthUnitConverter.MeterToInch(Data.Width), LengthUnitConverter.MeterToInch(Data.Length), diff.Length).Select(x => (transformation * new dvec4(x, 1)).xyz)];
                view.SetDrawingColor(ToolUtils.HighlightColor);
                view.DrawTriangles(triangleCoordinates);
            }
            else
            {
                DrawTransformedProxy(view);
            }
        }
    }
}
