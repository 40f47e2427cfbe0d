/*
 * Fixed ExportIds for two special container instances, with predicates that compare an instance's
 * id for equality; VisibilityUpdater uses IsUngroupedGeometryContainer to find the root's single
 * container of loose faces.
 */
using Eltador.Cad.ExportedWorld;

namespace Eltador.Sketchup.Plugin.RenderingSync.Geometry
{
    public static class SketchupExportId
    {
        public static readonly ExportId UngroupedGeometryContainer = new ExportId("Ungrouped Geometry");

        public static readonly ExportId SkatterContainer = new ExportId("Skatter");

        public static bool IsUngroupedGeometryContainer(ExportedModelInstance instance)
            => instance.Id == UngroupedGeometryContainer;

        public static bool IsSkatterContainer(ExportedModelInstance instance)
            => instance.Id == SkatterContainer;
    }
}
