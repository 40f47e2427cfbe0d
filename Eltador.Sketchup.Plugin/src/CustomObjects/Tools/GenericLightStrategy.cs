/*
 * Shared base for light strategies that pairs a typed light record (Data) with a typed placement
 * model (Model). It also exposes both through the untyped ICustomObjectStrategy interface.
 * Subclasses supply the proxy mesh, extents, drawing and extra edit handles. This base turns the
 * model's current transformation into transformed extents and drawing, and writes the data into a
 * new component definition when placing.
 */
using Eltador.Cad.CustomObjects;
using Eltador.Localization;
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools;

public abstract class GenericLightStrategy<TData, TModel> : ICustomObjectStrategy where TData : Light where TModel : ToolBaseModel, new()
{
    protected abstract string NameForDefinition { get; }

    public CustomObjectSerializer CustomObjectSerializer { get; }

    public TModel Model { get; set; } = new();

    public TData Data { get; set; }

    /// <summary>
    /// Explicit interface members let the tools work with any light type while subclasses keep
    /// strongly typed access.
    /// </summary>
    CustomObject ICustomObjectStrategy.Data => Data;
    
    ToolBaseModel ICustomObjectStrategy.Model => Model;

    protected GenericLightStrategy(CustomObjectSerializer customObjectSerializer)
    {
        CustomObjectSerializer = customObjectSerializer;
    }

    public abstract IEnumerable<ToolAction> CreateAdditionalEditTools(ISketchup sketchup, ISketchupFactory sketchupFactory);

    public abstract CombinedVertexIndexBuffer CreateProxyGeometry();

    /// <summary>
    /// Default bounds come from the proxy vertices; subclasses override this with exact boxes to
    /// avoid building the mesh.
    /// </summary>
    public virtual BoundingBox GetProxyExtents()
    {
        return BoundingBox.Create(CreateProxyGeometry().Vertices);
    }

    public IComponentInstance CreateDefinitionAndInstance(IModel model)
    {
        // Creating the definition, writing the data and placing the instance all happen in one
        // named operation, so they form a single undo step. The created instance is returned from
        // the operation.
        return model.RunOperation(SketchUp.Objects_Lights_PlaceUndoStep_Name, () =>
        {
            var definition = model.CreateDefinition(NameForDefinition);
            CustomObjectSerializer.Write(definition, Data);
            var transformation = Model.GetCurrentTransformation();
            return model.CreateInstance(definition, transformation);
        });
    }

    public abstract BoundingBox GetToolExtents();
    
    protected BoundingBox GetTransformedProxyExtents()
    {
        var extents = GetProxyExtents();
        var transformation = Model.GetCurrentTransformation();
        // The local proxy box is pushed through the full transformation, so rotated lights get an
        // enclosing axis-aligned box.
        return BoundingBox.Transform(extents, transformation);
    }
    
    public abstract void DrawTool(IView view);

    protected void DrawTransformedProxy(IView view)
    {
        // The mesh is built in local space and transformed on every draw, so changes to Data or
        // Model show without caching.
        var vertices = CreateProxyGeometry().ToVertexBuffer();
        var transformation = Model.GetCurrentTransformation();
        view.SetDrawingColor(ToolUtils.HighlightColor);
        view.DrawTriangles(vertices.Select(x => (transformation * new dvec4(x, 1)).xyz).ToArray());
    }
}
