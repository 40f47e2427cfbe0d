/*
 * Disk light placed with a center and target point, drawn as a flat disk or, once a target exists,
 * as a conical frustum reaching toward it. Data keeps the radius in meters, while geometry works
 * in inches, so every use converts. The resize handle edits the diameter and writes back half of
 * it.
 */
using Eltador.Cad.CustomObjects;
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;
using Eltador.UnitConversion;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools;

public class DiskLightStrategy : GenericLightStrategy<DiskLight, TargetedToolModel>
{
    /// <summary>
    /// Lower bound in inches on the drawn radius, so a tiny or zero radius still leaves a visible
    /// proxy.
    /// </summary>
    private const double MinRadius = 1;

    public DiskLightStrategy(CustomObjectSerializer customObjectSerializer) : base(customObjectSerializer)
    {
    }

    protected override string NameForDefinition => "Eltador.DiskLight";

    /// <summary>
    /// Resize limits are given in meters and converted to inches, because the resize action works
    /// in model inches.
    /// </summary>
    private static readonly double MinLightSize = LengthUnitConverter.MeterToInch(0.01);
    private static readonly double MaxLightSize = LengthUnitConverter.MeterToInch(3);

    public override IEnumerable<ToolAction> CreateAdditionalEditTools(ISketchup sketchup, ISketchupFactory sketchupFactory)
    {
        // The handle shows the diameter, so the callback halves it: a drag to 20 inches stores
        // LightSourceRadius = InchToMeter(10). After the data changes, the model is moved to the
        // handle's transformation so the instance stays aligned.
        yield return new ResizeAction(() => Model.GetCurrentTransformation(), () => LengthUnitConverter.MeterToInch(Data.LightSourceRadius * 2), dvec3.UnitX, MinLightSize, MaxLightSize, (transformation, size) =>
        {
            Data = Data with { LightSourceRadius = LengthUnitConverter.InchToMeter(size / 2) };
            Model.Move(sketchup.ActiveModel, transformation);
        });
    }

    public override CombinedVertexIndexBuffer CreateProxyGeometry()
    {
        // Clamped by MinRadius the same way as GetProxyExtents, so the drawn disk and its reported
        // bounds agree.
        var radius = Math.Max(LengthUnitConverter.MeterToInch(Data.LightSourceRadius), MinRadius);
        return LightProxyGenerator.CreateDisk(radius, 16);
    }

    public override BoundingBox GetProxyExtents()
    {
        var radius = Math.Max(LengthUnitConverter.MeterToInch(Data.LightSourceRadius), MinRadius);
        // The disk lies in the local XY plane, so the box has zero thickness in Z.
        var maximum = new dvec3(radius, radius, 0);
        return new BoundingBox
        {
            Minimum = -maximum,
            Maximum = maximum
        };
    }

    public override BoundingBox GetToolExtents()
    {
        // Center is read unchecked here, so a set Target assumes Center is set too.
        if (Model.Target.HasValue)
        {
            var direction = Model.Target.Value - Model.Center.Value;
            var transformation = Model.GetCurrentTransformation();
            // The frustum length is the center-to-target distance. It uses the unclamped radius,
            // unlike the proxy, and is moved into place by the same transformation DrawTool uses,
            // so the bounds match what is drawn.
            var triangles = ToolUtils.CreateConicalFrustumTriangles(direction.Length, LengthUnitConverter.MeterToInch(Data.LightSourceRadius));
            return BoundingBox.Create(transformation, triangles);
        }
        return GetTransformedProxyExtents();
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
            
            view.SetDrawingColor(ToolUtils.HighlightColor);
            var transformation = Model.GetCurrentTransformation();
            var geometry = ToolUtils.CreateConicalFrustumTriangles((end - start).Length, LengthUnitConverter.MeterToInch(Data.LightSourceRadius))
                .Select(x => (transformation * new dvec4(x, 1)).xyz)
                .ToArray();
            view.DrawTriangles(geometry);
        }
        else
        {
            DrawTransformedProxy(view);
        }
    }
}
