/*
 * Edits a spotlight: a cone proxy sized from luminous intensity and beam angle and, once a target
 * exists, a cone reaching from center to target whose radius follows the beam angle. A single
 * radius handle at the target point adjusts the beam angle, clamped to between 16 and 90 degrees.
 * Extents and drawing use the TargetedToolModel's current transformation; without a target they
 * fall back to the base class's transformed proxy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eltador.Cad.CustomObjects;
using Eltador.ExtensionMethods;
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools
{
    public class SpotLightStrategy(CustomObjectSerializer customObjectSerializer)
        : GenericLightStrategy<SpotLight, TargetedToolModel>(customObjectSerializer)
    {
        protected override string NameForDefinition => "Eltador.SpotLight";
    
        private static readonly double MaxBeamAngle = Calculator.DegreeToRadian(90);
        private static readonly double MinBeamAngle = Calculator.DegreeToRadian(16);

        public override IEnumerable<ToolAction> CreateAdditionalEditTools(ISketchup sketchup, ISketchupFactory sketchupFactory)
        {
            // The handle ring sits at the target, perpendicular to the center-to-target axis, with
            // radius distance · tan(beam/2). Dragging inverts this: at distance 100 a radius of 10
            // gives 2·atan(0.1) ≈ 11.4°, which the clamp raises to 16°, and a radius of 100 gives
            // 90°.
            yield return new ChangeRadiusAction(() => GetDistance() * Math.Tan(Data.BeamAngle / 2), radius =>
            {
                var distance = GetDistance();
                var beamAngle = (Math.Atan2(radius, distance) * 2).Clamp(MinBeamAngle, MaxBeamAngle);
                Data = Data with { BeamAngle = beamAngle };
            }, () => Model.Target!.Value, () => Model.Target!.Value - Model.Center!.Value);
        }

        public override CombinedVertexIndexBuffer CreateProxyGeometry()
        {
            var length = LightProxyGenerator.CalculateLengthFromIntensity(Data.LuminousIntensity);
            var radius = LightProxyGenerator.CalculateConeRadius(length, Data.BeamAngle);
            // Proxy cone with 16 segments; its length depends only on intensity, not on the target
            // distance.
            return LightProxyGenerator.CreateCone(length, radius, 16);
        }

        public override BoundingBox GetProxyExtents()
        {
            var length = LightProxyGenerator.CalculateLengthFromIntensity(Data.LuminousIntensity);
            var radius = LightProxyGenerator.CalculateConeRadius(length, Data.BeamAngle);
            // The proxy cone opens along local +Z from the apex at the origin to the given length.
            return BoundingBox.Create(
                new dvec3(-radius, -radius, 0),
                new dvec3(radius, radius, length)
            );
        }

        public override BoundingBox GetToolExtents()
        {
            if (Model.Target.HasValue)
            {
                dvec3 center = Model.Center!.Value;
                dvec3 target = Model.Target.Value;

                var transformation = Model.GetCurrentTransformation();
                var distance = (target - center).Length;
                // Same radius formula as the handle, so the extents match the drawn cone.
                var radius = distance * Math.Tan(Data.BeamAngle / 2);
                // 64-segment cone in local space, transformed by BoundingBox.Create.
                dvec3[] triangleFan = ToolUtils.CreateConeTriangleFan(distance, radius, 64);
                return BoundingBox.Create(transformation, triangleFan);
            }
            return GetTransformedProxyExtents();
        }

        public override void DrawTool(IView view)
        {
            if (Model.Target.HasValue)
            {
                dvec3 center = Model.Center!.Value;
                dvec3 target = Model.Target.Value;
                view.SetColorFromLine(center, target);
                view.SetLineStipple(LineStipplePattern.Dashdot);
                view.SetLineWidth(1);
                view.DrawLine(center, target);

                var transformation = Model.GetCurrentTransformation();
                var distance = (target - center).Length;
                var radius = distance * Math.Tan(Data.BeamAngle / 2);
                dvec3[] triangleFan = [.. ToolUtils.CreateConeTriangleFan(distance, radius, 64).Select(x => (transformation * new dvec4(x, 1)).xyz)];
                view.SetDrawingColor(ToolUtils.HighlightColor);
                view.DrawTriangleFan(triangleFan);

                view.SetDrawingColor(ToolUtils.HighlightEdgeColor);
                // A triangle fan's first point is its hub, so skipping it leaves only the rim for
                // the outline.
                view.DrawPolyline([.. triangleFan.Skip(1)]);
            }
            else
            {
                DrawTransformedProxy(view);
            }
        }

        /// <summary>
        /// Needs both Center and Target to be set.
        /// </summary>
        private double GetDistance() => (Model.Target!.Value - Model.Center!.Value).Length;
    }
}
