/*
 * Point light shown as a sphere whose radius grows with the logarithm of its luminous intensity.
 * It has no extra edit handles, so it is edited only through its model's move action.
 */
using Eltador.Cad.CustomObjects;
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools;

public class PointLightStrategy : GenericLightStrategy<SphericalLight, PositionedToolModel>
{
    /// <summary>
    /// Smallest sphere radius, so low intensities still draw a visible sphere.
    /// </summary>
    private const double MinRadius = 1;

    public PointLightStrategy(CustomObjectSerializer customObjectSerializer) : base(customObjectSerializer)
    {
    }

    protected override string NameForDefinition => "Eltador.PointLight";

    public override IEnumerable<ToolAction> CreateAdditionalEditTools(ISketchup sketchup, ISketchupFactory sketchupFactory)
    {
        return [];
    }

    public override CombinedVertexIndexBuffer CreateProxyGeometry()
    {
        var radius = CalculateRadius();
        return LightProxyGenerator.CreateSphere(radius);
    }

    public override BoundingBox GetProxyExtents()
    {
        var radius = CalculateRadius();
        return new BoundingBox
        {
            Minimum = new dvec3(-radius),
            Maximum = new dvec3(radius)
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

    private double CalculateRadius()
    {
        // Twice log10 of the intensity, floored at MinRadius. An intensity of 1000 gives 6, and
        // anything at or below about 3.16 gives 1.
        return Math.Max(Math.Log10(Data.LuminousIntensity) * 2, MinRadius);
    }
}
