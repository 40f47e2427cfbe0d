/*
 * Spot light driven by an IES profile, shown as a cone whose length grows with luminous intensity
 * and whose opening follows a fixed beam angle. Once a target point exists, a line from center to
 * target is drawn as well, and the target is added to the bounds. A rotation handle spins the
 * light about its center-target placement.
 */
using Eltador.Cad.CustomObjects;
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools;

public class IesLightStrategy : GenericLightStrategy<IesLight, TargetedToolModel>
{
    /// <summary>
    /// The beam angle is held in radians because the cone radius calculation takes it that way.
    /// </summary>
    private static readonly double IesBeamAngle = Calculator.DegreeToRadian(60);

    public IesLightStrategy(CustomObjectSerializer customObjectSerializer) : base(customObjectSerializer)
    {
    }

    protected override string NameForDefinition => "Eltador.SpotLight";

    public override IEnumerable<ToolAction> CreateAdditionalEditTools(ISketchup sketchup, ISketchupFactory sketchupFactory)
    {
        // The handle sits 15 units along local X, and it reads and writes
        // Model.CenterTargetRotationAngle.
        yield return new RotationAction(() => Model.GetCurrentTransformation(), () => dvec3.UnitX * RotationAction.RotationHandleDefaultOffset, () => Model.CenterTargetRotationAngle, angle => Model.CenterTargetRotationAngle = angle);
    }

    public override CombinedVertexIndexBuffer CreateProxyGeometry()
    {
        var length = LightProxyGenerator.CalculateLengthFromIntensity(Data.LuminousIntensity);
        var radius = LightProxyGenerator.CalculateConeRadius(length, IesBeamAngle);
        return LightProxyGenerator.CreateConeSegments(length, radius, 8);
    }
    
    public override BoundingBox GetProxyExtents()
    {
        var length = LightProxyGenerator.CalculateLengthFromIntensity(Data.LuminousIntensity);
        var radius = LightProxyGenerator.CalculateConeRadius(length, IesBeamAngle);
        // The cone opens along local +Z from the origin, so Z runs from 0 to length while X and Y
        // span ±radius.
        return new BoundingBox
        {
            Minimum = new dvec3(-radius, -radius, 0),
            Maximum = new dvec3(radius, radius, length)
        };
    }

    public override BoundingBox GetToolExtents()
    {
        var extents = GetTransformedProxyExtents();
        if (Model.Target.HasValue)
        {
            // The target can lie beyond the cone, so it is added to keep the center-target line
            // inside the reported extents.
            extents += Model.Target.Value;
        }
        return extents;
    }
    
    public override void DrawTool(IView view)
    {
        if (Model.Target.HasValue)
        {
            var start = Model.Center.Value;
            var end = Model.Target.Value;
            
            view.SetColorFromLine(start, end);
            view.SetLineStipple(LineStipplePattern.Solid);
            view.SetLineWidth(1);
            view.DrawLine(start, end);
        }
        DrawTransformedProxy(view);
    }
}
