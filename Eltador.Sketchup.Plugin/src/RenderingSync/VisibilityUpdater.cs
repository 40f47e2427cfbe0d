/*
 * Recomputes the entity and layer visibility flags of every instance and face in an exported world
 * tree from lists of hidden geometry, objects, layers and layer folders. The hidden inputs become
 * sets of ExportId, and the ids of top-level entities are gathered from the root definition.
 * UpdateAll then walks the tree, calling the local UpdateInstance and UpdateFace, which share
 * those sets through closures. A null list means that kind of hiding is not applied, so the
 * matching flags keep their previous values instead of turning visible.
 */
using Eltador.Cad.Base.Extensions;
using Eltador.Cad.ExportedWorld;
using Eltador.Sketchup.Plugin.RenderingSync.Geometry;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.WorldExport;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eltador.Sketchup.Plugin.RenderingSync
{
    public static class VisibilityUpdater
    {
        public static void SetHiddenEntitiesAndLayers(IModifiableWorldTree world, IEntity[] hiddenGeometry, IEntity[] hiddenObjects, ILayer[] hiddenLayers, ILayerFolder[] hiddenLayerFolders)
        {
            var topLevelIds = new HashSet<ExportId>();

            // Top-level ids are only needed when entity hiding applies; otherwise the set stays
            // empty and GetIsEntityVisible returns the old flags unchanged.
            if (hiddenGeometry is not null || hiddenObjects is not null)
            {
                var rootDefinition = world.RootInstance.Definition;

                var topLevelGeometryIds = rootDefinition.SubInstances.Select(x => x.Id);
                // Single throws unless the root holds exactly one ungrouped geometry container, so
                // this path requires one; faces lying directly in it count as top level, alongside
                // the root's own sub-instances.
                var topLevelObjectIds = rootDefinition.SubInstances.Single(SketchupExportId.IsUngroupedGeometryContainer).Definition.Content.Faces.Select(x => x.Id);

                topLevelIds = new HashSet<ExportId>();
                foreach (var id in topLevelGeometryIds) topLevelIds.Add(id);
                foreach (var id in topLevelObjectIds) topLevelIds.Add(id);
            }

            // ToExportIds turns a null array into an empty sequence, so these sets always exist
            // even when a list is null.
            var hiddenGeometryIds = new HashSet<ExportId>(ToExportIds(hiddenGeometry));
            var hiddenObjectIds = new HashSet<ExportId>(ToExportIds(hiddenObjects));

            var hiddenLayerIds = new HashSet<ExportId>(ToExportIds(hiddenLayers));
            // Layers inside hidden folders, at any nesting depth, are merged with the directly
            // hidden layers so one lookup serves both.
            hiddenLayerIds.UnionWith(ToExportIds(GetHiddenLayersFromFolders(hiddenLayerFolders)));

            world.UpdateAll(
                instanceDefinitionUpdate: x => x,
                instanceUpdate: UpdateInstance,
                faceUpdate: UpdateFace);

            // Instances from an external document are returned untouched. The same object comes
            // back when neither flag changes; otherwise a copy is made via with.
            ExportedModelInstance UpdateInstance(ExportedModelInstance instance)
            {
                if (instance.Id.Id is SketchupExportIdGeneratorForExternalDocument.Id)
                {
                    return instance;
                }

                var isVisible = GetIsEntityVisible(instance.Id, instance.IsVisible);
                var isLayerVisible = GetIsLayerVisible(instance.Layer, instance.IsLayerVisible);

                if (isVisible == instance.IsVisible && isLayerVisible == instance.IsLayerVisible)
                {
                    return instance;
                }

                return instance with
                {
                    IsVisible = isVisible,
                    IsLayerVisible = isLayerVisible
                };
            }

            ExportedFace UpdateFace(ExportedFace face)
            {
                // Only faces whose ids are top level go through entity hiding; faces nested deeper
                // keep their IsVisible, while layer visibility applies to every face.
                var isVisible = topLevelIds.Contains(face.Id) ?
                    GetIsEntityVisible(face.Id, face.IsVisible) :
                    face.IsVisible;
                var isLayerVisible = GetIsLayerVisible(face.Layer, face.IsLayerVisible);

                if (isVisible == face.IsVisible && isLayerVisible == face.IsLayerVisible)
                {
                    return face;
                }

                return face with
                {
                    IsVisible = isVisible,
                    IsLayerVisible = isLayerVisible
                };
            }

            // With both lists given, an id is visible unless it is in hiddenObjectIds. With only
            // hiddenObjects, top-level ids keep their old flag and other ids are checked against
            // hiddenObjectIds. With only hiddenGeometry, non-top-level ids keep their old flag and
            // top-level ids are checked against hiddenGeometryIds. With neither list, nothing
            // changes.
            bool GetIsEntityVisible(ExportId id, bool oldIsVisible)
            {
                var isOnlyObjectHidden = hiddenObjects is not null;
                var isOnlyGeometryHidden = hiddenGeometry is not null;
                var isGeometryAndObjectHidden = hiddenGeometry is not null && hiddenObjects is not null;

                if (isGeometryAndObjectHidden)
                {
                    return !hiddenObjectIds.Contains(id);
                }

                if (isOnlyObjectHidden)
                {
                    if (topLevelIds.Contains(id))
                    {
                        return oldIsVisible;
                    }

                    return !hiddenObjectIds.Contains(id);
                }

                if (isOnlyGeometryHidden)
                {
                    if (!topLevelIds.Contains(id))
                    {
                        return oldIsVisible;
                    }

                    return !hiddenGeometryIds.Contains(id);
                }

                return oldIsVisible;
            }

            bool GetIsLayerVisible(ExportId layerId, bool oldIsLayerVisible)
            {
                var hideLayer = hiddenLayers is not null || hiddenLayerFolders is not null;
                if (!hideLayer)
                {
                    return oldIsLayerVisible;
                }

                // An entity with no layer stays layer-visible; for example, a face on a layer in
                // hiddenLayers becomes false, while a face on any other layer becomes true even if
                // it was false before.
                return !layerId.HasValue || !hiddenLayerIds.Contains(layerId);
            }
        }

        private static IEnumerable<ExportId> ToExportIds(IEnumerable<IEntity> entities)
        {
            if (entities is not null)
                return entities.Select(x => new ExportId(x.Id));
            else
                return new ExportId[] { };
        }

        /// <summary>
        /// Recurses into sub-folders, and the HashSet drops layers reached more than once; a null
        /// array yields an empty set, which also ends the recursion.
        /// </summary>
        private static HashSet<ILayer> GetHiddenLayersFromFolders(ILayerFolder[] hiddenLayerFolders)
        {
            var result = new HashSet<ILayer>();
            if (hiddenLayerFolders is null)
            {
                return result;
            }

            foreach (var folder in hiddenLayerFolders)
            {
                result.UnionWith(folder.GetLayers());
                result.UnionWith(GetHiddenLayersFromFolders(folder.GetFolders()));
            }

            return result;
        }
    }
}
