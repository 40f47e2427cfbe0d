/*
 * Gathers what one model transaction changed: geometry, materials, layers, undo or redo, and
 * removed definitions.
 */
using Eltador.Sketchup.Plugin.Materials;
using Eltador.Sketchup.Plugin.RenderingSync.Geometry;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.RenderingSync
{
    public class SketchupTransactionChanges
    {
        public IModel? Model { get; set; }

        /// <summary>
        /// A removed definition alone does not count as data, because HasRemovedDefinition is not
        /// part of this check.
        /// </summary>
        public bool HasData => IsUndoRedo || Geometry.HasData || Materials.HasData || HasChangedLayers;

        public bool HasChangedLayers { get; set; } = false;

        public bool IsUndoRedo { get; set; } = false;

        public bool HasRemovedDefinition { get; set; } = false;

        public ChangedGeometry Geometry { get; } = new();

        public ChangedMaterials Materials { get; } = new();
    }
}
