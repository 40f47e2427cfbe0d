/*
 * Describes one custom-object kind for the edit tool: its data and tool model, extra edit actions,
 * proxy geometry and extents, tool extents, drawing in a view, and creating its definition and
 * instance in a model.
 */
using System.Collections.Generic;
using Eltador.Cad.CustomObjects;
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools
{
    public interface ICustomObjectStrategy
    {
        CustomObject Data { get; }
        ToolBaseModel Model { get; }
        IEnumerable<ToolAction> CreateAdditionalEditTools(ISketchup sketchup, ISketchupFactory sketchupFactory);
        CombinedVertexIndexBuffer CreateProxyGeometry();
        BoundingBox GetProxyExtents();
        BoundingBox GetToolExtents();
        void DrawTool(IView view);
        IComponentInstance CreateDefinitionAndInstance(IModel model);
    }
}
