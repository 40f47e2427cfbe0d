/*
 * Collects what one model transaction changed (layers, undo or redo, removed definitions,
 * geometry, materials); HasData decides whether anything needs handling, and a removed definition
 * alone does not count.
 */
using Eltador.Sketchup.Plugin.Materials;
using Eltador.Sketchup.Plugin.RenderingSync.Geometry;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync
{
    public class SketchupTransactionChanges
    {
        public IModel? Model { get; set; }

        public bool HasChangedLayers { get; set; }

        public bool IsUndoRedo  { get; set; }

        public bool HasRemovedDefinition { get; set; }

        public ChangedGeometry Geometry { get;  } = new();
        public ChangedMaterials Materials { get;  } = new();

        public bool HasData => IsUndoRedo || Geometry.HasData || Materials.HasData || HasChangedLayers;

    }
}
