/*
 * Linear light shown as a cylinder along local Y with a fixed radius, sized by the light's length.
 * Its editing offers a length resize plus roll and yaw rotation handles that write the model's
 * angles. Data keeps the length in meters and geometry uses inches.
 */
using Eltador.Cad.CustomObjects;
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;
using Eltador.UnitConversion;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools;

public class LinearLightStrategy : GenericLightStrategy<LinearLight, RotatedToolModel>
{
    /// <summary>
    /// Fixed cylinder radius in inches; only the length comes from the light data.
    /// </summary>
    private const double CylinderRadius = 1;

    public LinearLightStrategy(CustomObjectSerializer customObjectSerializer) : base(customObjectSerializer)
    {
    }

    protected override string NameForDefinition => "Eltador.LinearLight";

    private static readonly double MinLightSize = LengthUnitConverter.MeterToInch(0.01);
    private static readonly double MaxLightSize = LengthUnitConverter.MeterToInch(3);

    public override IEnumerable<ToolAction> CreateAdditionalEditTools(ISketchup sketchup, ISketchupFactory sketchupFactory)
    {
        // Unlike the disk, the handle size is the full length, so it is converted back without
        // halving. The model is then moved to the handle's transformation.
        yield return new ResizeAction(() => Model.GetCurrentTransformation(), () => LengthUnitConverter.MeterToInch(Data.Length), dvec3.UnitY, MinLightSize, MaxLightSize, (transformation, size) =>
        {
            Data = Data with { Length = LengthUnitConverter.InchToMeter(size) };
            Model.Move(sketchup.ActiveModel, transformation);
        });
        // The two rotation handles sit 15 units along Z and X, and they edit RollAngle and
        // YawAngle respectively.
        yield return new RotationAction(() => Model.GetCurrentTransformation(), () => dvec3.UnitZ * RotationAction.RotationHandleDefaultOffset, () => Model.RollAngle, angle => Model.RollAngle = angle);
        yield return new RotationAction(() => Model.GetCurrentTransformation(), () => dvec3.UnitX * RotationAction.RotationHandleDefaultOffset, () => Model.YawAngle, angle => Model.YawAngle = angle);
    }

    public override CombinedVertexIndexBuffer CreateProxyGeometry()
    {
        return LightProxyGenerator.CreateCylinder(LengthUnitConverter.MeterToInch(Data.Length), CylinderRadius, 16);
    }

    public override BoundingBox GetProxyExtents()
    {
        // The cylinder is centered on the origin, so it spans ±half the length in Y; e.g. a length
        // of 1 meter spans about ±19.7 inches.
        var height = LengthUnitConverter.MeterToInch(Data.Length) / 2;
        var maximum = new dvec3(CylinderRadius, height, CylinderRadius);
        return new BoundingBox
        {
            Minimum = -maximum,
            Maximum = maximum
        };
    }

    public override BoundingBox GetToolExtents()
    {
        return GetTransformedProxyExtents();
    }

    public override void DrawTool(IView view)
    {
        DrawTransformedProxy(view);
    }
}
