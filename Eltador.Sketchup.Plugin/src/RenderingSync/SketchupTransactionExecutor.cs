/*
 * Applies one transaction from the modeling application to the exported world tree, and separately
 * applies changed or removed materials to a materials collection. The geometry Execute first
 * widens the change set: it adds faces next to changed faces and edges, instances of components
 * whose camera-facing was switched off while their export still billboards, and, on undo or redo,
 * every instance in the open edit context. It then groups the changes by host and rebuilds each
 * host's exported definition in a fixed pipeline: strip removed and modified entities, reparse
 * modified and added ones, update billboarding, refresh light or sound content, and Replace once.
 * Layer visibility and removal of deleted definitions run last, over the world as the geometry
 * pass left it.
 */
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.MapMessages;
using Eltador.Cad.Materials;
using Eltador.Sketchup.Plugin.Materials;
using Eltador.Sketchup.Plugin.Persistence;
using Eltador.Sketchup.Plugin.RenderingSync.Geometry;
using Eltador.Sketchup.Plugin.RenderingSync.Lights;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.WorldGraphConcretes;
using Eltador.WorldExport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Eltador.Sketchup.Plugin.RenderingSync {
  public class SketchupTransactionExecutor {

    readonly SketchupGeometryParser _geometryParser;
    readonly ISketchupMaterialParser _materialParser;
    /// <summary>
    /// Supplies an edit transform per host; only its inverse is used, applied to every face and
    /// instance parsed for that host.
    /// </summary>
    readonly IEditTransformCache _editTransformCache;
    readonly SerializedLightAttributesSerializer _lightAttributesSerializer;
    readonly SerializedSoundAttributesSerializer _soundAttributesSerializer;
    readonly SerializedExternalDocumentAttributesSerializer _externalDocumentAttributesSerializer;

    public SketchupTransactionExecutor(SketchupGeometryParser geometryParser,
        ISketchupMaterialParser materialParser,
        IEditTransformCache editTransformCache,
        SerializedLightAttributesSerializer lightAttributesSerializer,
        SerializedSoundAttributesSerializer soundAttributesSerializer,
        SerializedExternalDocumentAttributesSerializer externalDocumentAttributesSerializer
    ) {
      _geometryParser = geometryParser;
      _materialParser = materialParser;
      _editTransformCache = editTransformCache;
      _lightAttributesSerializer = lightAttributesSerializer;
      _soundAttributesSerializer = soundAttributesSerializer;
      _externalDocumentAttributesSerializer = externalDocumentAttributesSerializer;
    }

    /// <summary>
    /// The widening steps run in order. Adjacent faces come from the raw transaction. Camera-facing
    /// instances are looked up from the raw transaction against the world before any Replace. The
    /// undo/redo expansion builds on the combined result. Hosts that are deleted component
    /// definitions are skipped because there is nothing left to reparse.
    /// </summary>
    public void Execute(IModifiableWorldTree world, SketchupTransactionChanges transactionChanges) {
      var changedGeometry = GetChangedGeometryPlusAdjacentFaces(transactionChanges.Geometry);
      // Reads the pre-transaction billboard setting from the world, so this must run before any
      // host is rebuilt.
      var instancesOfDisabledFaceMeComponents = GetInstancesOfDisabledFaceMeComponents(world, transactionChanges.Geometry).ToArray();
      var approachingTransaction = GetChangedGeometryPlusModifiedEntities(changedGeometry, instancesOfDisabledFaceMeComponents);
      // Undo and redo get the extra expansion to every instance, group and image in the active
      // edit context.
      var finalTransaction = transactionChanges.IsUndoRedo ? GetChangedGeometryPlusAllInstancesOfActiveEditContext(approachingTransaction, transactionChanges) : approachingTransaction;
      var entityGeometries = GroupChangedGeometryByHost(finalTransaction);
      foreach (var entityGeometry in entityGeometries) {
        if (entityGeometry.Key is IComponentDefinition componentDefinition && componentDefinition.IsDeleted) continue;
        ExecuteChangesInOneHost(world, entityGeometry.Key, entityGeometry.Value);
      }
      // Layer and definition-removal passes each scan the whole world, so they run once per
      // transaction rather than per host.
      if (transactionChanges.HasChangedLayers) {
        ExecuteLayerVisibilityChanges(world, transactionChanges.Model.Layers);
      }
      if (transactionChanges.HasRemovedDefinition) {
        ExecuteDefinitionRemoval(world, transactionChanges.Model);
      }
    }

    /// <summary>
    /// Yields instances only for a modified behavior that now has AlwaysFaceCamera false and
    /// belongs to a component definition whose exported geometry still has a billboard setting
    /// other than Off. Each instance is paired with its entities collection's Parent as host, so it
    /// is reparsed inside the definition that contains it. A definition absent from the world is
    /// skipped through the KeyNotFoundException catch.
    /// </summary>
    private IEnumerable<HostedEntity> GetInstancesOfDisabledFaceMeComponents(IModifiableWorldTree world, ChangedGeometry changedGeometry) {
      foreach (var changedEntity in changedGeometry.ModifiedEntities) {
        if (changedEntity.Entity is not IBehavior behavior || behavior.AlwaysFaceCamera) continue;
        if (changedEntity.Host is not IComponentDefinition componentDefinition) continue;
        try {
          var exportedComponent = world.GetDefinition(new ExportId(componentDefinition.Id));
          if (exportedComponent.Content is not ExportedGeometry exportedGeometry
              || exportedGeometry.BillboardConfiguration == BillboardConfiguration.Off) {
            continue;
          }
        } catch (System.Collections.Generic.KeyNotFoundException) {
          continue;
        }
        var instances = componentDefinition.GetInstances();
        foreach (var instance in instances) {
          var host = instance.Host;
          yield return new HostedEntity(instance, host.Parent);
        }
      }
    }

    /// <summary>
    /// Any host that is not a component definition is treated as the model top level. A component
    /// definition with no exported counterpart is ignored rather than created here.
    /// </summary>
    private void ExecuteChangesInOneHost(IModifiableWorldTree world, IEntitiesHost entitiesHost, ChangedGeometry changedGeometry) {
      if (entitiesHost is not IComponentDefinition componentDefinition) {
        ExecuteChangesForTopLevelEntities(world, changedGeometry);
        return;
      }
      if (!world.TryGetDefinition(new ExportId(componentDefinition.Id), out var exportedModelDefinition)) {
        return;
      }
      ExecuteChangesForChildEntity(world, changedGeometry, componentDefinition, exportedModelDefinition);
    }

    /// <summary>
    /// Top-level faces live in the single ungrouped-geometry container below the root. Every other
    /// top-level entity lives in the root itself. Single throws unless exactly one such container
    /// exists.
    /// </summary>
    private void ExecuteChangesForTopLevelEntities(IModifiableWorldTree world, ChangedGeometry changedGeometry) {
      var (directChanges, nestedChanges) = SplitChangedGeometry(changedGeometry);

      var root = world.RootInstance.Definition;
      ExecuteChangesInDefinition(world, root, nestedChanges);

      var ungrouped = root.SubInstances.Single(SketchupExportId.IsUngroupedGeometryContainer).Definition;
      ExecuteChangesInDefinition(world, ungrouped, directChanges);
    }

    /// <summary>
    /// Falls back to the incremental update when there is no external reference or when reparsing
    /// it returns null.
    /// </summary>
    private void ExecuteChangesForChildEntity(IModifiableWorldTree world, ChangedGeometry changedGeometry, IComponentDefinition componentDefinition, ExportedModelDefinition exportedModelDefinition) {
      // If the model is a replacement of an external document we cannot handle it here,
      // we have to reparse it.
      var externalDocumentReference = _externalDocumentAttributesSerializer.ReadFrom(componentDefinition);
      if (externalDocumentReference is not null) {
        var externalDocumentExportedModelDefinition = _geometryParser.ParseExternalDocument(componentDefinition, CancellationToken.None);
        if (externalDocumentExportedModelDefinition is not null) {
          world.Replace(exportedModelDefinition, externalDocumentExportedModelDefinition);
          return;
        }
      }

      ExecuteChangesInDefinition(world, exportedModelDefinition, changedGeometry, componentDefinition);
    }

    /// <summary>
    /// Removed ids carry no entity type, so both halves receive all of them; deleting an id that is
    /// absent from a definition leaves it unchanged.
    /// </summary>
    static (ChangedGeometry, ChangedGeometry) SplitChangedGeometry(ChangedGeometry changedGeometry) {
      var direct = new ChangedGeometry();
      var child = new ChangedGeometry();

      foreach (var e in changedGeometry.AddedEntities) {
        (e.Entity is IFace ? direct : child).AddedEntities.Add(e);
      }
      foreach (var e in changedGeometry.ModifiedEntities) {
        (e.Entity is IFace ? direct : child).ModifiedEntities.Add(e);
      }
      direct.RemovedEntityIds.AddRange(changedGeometry.RemovedEntityIds);
      child.RemovedEntityIds.AddRange(changedGeometry.RemovedEntityIds);

      return (direct, child);
    }

    /// <summary>
    /// Removed and modified entities are stripped first, so a modified face with id 7 is deleted
    /// and then parsed afresh, leaving exactly one copy. componentDefinition is null on the
    /// top-level path. The whole pipeline ends in a single Replace per definition.
    /// </summary>
    private void ExecuteChangesInDefinition(IModifiableWorldTree world, ExportedModelDefinition exportedModelDefinition, ChangedGeometry changedGeometry, IComponentDefinition componentDefinition = null) {
      var definitionWithoutRemovedEntities = CreateDefinitionWithoutRemovedEntities(exportedModelDefinition, changedGeometry);
      var transform = GetTransformationForEntitiesHost(componentDefinition);
      // Passed to the parser so nested instances, groups and images found while parsing can be
      // registered.
      var components = world.CreateOverlayComponentDefinitions();
      var definitionWithAddedEntities = CreateDefinitionWithAddedEntities(definitionWithoutRemovedEntities, changedGeometry, transform, components);
      var definitionWithChangedBehavior = CreateDefinitionWithChangedBehavior(definitionWithAddedEntities, changedGeometry);
      var definitionWithChangedCustomObject = CreateDefinitionWithChangedCustomObject(definitionWithChangedBehavior, componentDefinition);
      world.Replace(exportedModelDefinition, definitionWithChangedCustomObject);
    }

    /// <summary>
    /// Maps every layer id to its computed visibility and collects each definition with content on
    /// any layer. ToHashSet stops a definition spanning several layers from being processed twice.
    /// A definition is replaced only when at least one face or sub-instance actually flips.
    /// </summary>
    private void ExecuteLayerVisibilityChanges(IModifiableWorldTree world, ILayers layers) {
      var allLayers = layers.GetAllLayers();
      var visibility = allLayers.ToDictionary(layer => new ExportId(layer.Id), _geometryParser.CalculateVisibility);
      foreach (var definitionToUpdate in allLayers.SelectMany(layer => {
          return world.GetDefinitionsWithContentInLayer(new ExportId(layer.Id));
      }).ToHashSet()) {
        // Fetches the current definition by id, not the collected value, so it edits whatever the
        // world holds now.
        var definition = world.GetDefinition(definitionToUpdate.Id);
        var replacedInstances = GetReplacedInstances(definition, visibility);
        // Only geometry content has faces. For other content only sub-instance visibility is
        // updated.
        if (definition.Content is ExportedGeometry content) {
          var replacedFaces = GetReplacedFaces(content, visibility);
          if (replacedFaces.Count > 0 || replacedInstances.Count > 0) {
            var updated = definition with {
              Content = GetReplacedContent(definition.Content, replacedFaces),
              SubInstances = GetReplacedInstances(definition.SubInstances, replacedInstances)
            };
            world.Replace(definition, updated);
          }
        } else if (replacedInstances.Count > 0) {
          var updated = definition with {
            SubInstances = GetReplacedInstances(definition.SubInstances, replacedInstances)
          };
          world.Replace(definition, updated);
        }
      }
    }

    /// <summary>
    /// The second selector maps every instance whose definition id is an EntityId missing from the
    /// model to null. Instances with any other kind of id, and all other parts of the tree, are
    /// passed through unchanged.
    /// </summary>
    private static void ExecuteDefinitionRemoval(IModifiableWorldTree world, IModel model) {
      var existingDefinitionIds = new HashSet<EntityId>(model.Definitions().Select(x => x.Id));
      world.UpdateAll(x => x, x => x.Definition.Id.Id is EntityId id && !existingDefinitionIds.Contains(id) ? null : x, x => x);
    }

    /// <summary>
    /// Skips faces with no layer or with a layer missing from the map. Keys are the old face
    /// values. Because these compare by value, equal faces share one entry and all of them are
    /// replaced by the same updated value.
    /// </summary>
    private static Dictionary<ExportedFace, ExportedFace> GetReplacedFaces(ExportedGeometry geometry, Dictionary<ExportId, bool> layerVisibility) {
      var result = new Dictionary<ExportedFace, ExportedFace>();
      foreach (var face in geometry.Faces) {
        if (face.Layer is { } layer && layerVisibility.TryGetValue(layer, out var isLayerVisible) && face.IsLayerVisible != isLayerVisible) {
          var updated = face with {
            IsLayerVisible = isLayerVisible
          };
          result[face] = updated;
        }
      }
      return result;
    }

    /// <summary>
    /// Same rule as for faces, applied to the definition's direct sub-instances.
    /// </summary>
    private static Dictionary<ExportedModelInstance, ExportedModelInstance> GetReplacedInstances(ExportedModelDefinition definition, Dictionary<ExportId, bool> layerVisibility) {
      var result = new Dictionary<ExportedModelInstance, ExportedModelInstance>();
      foreach (var instance in definition.SubInstances) {
        if (instance.Layer is { } layer && layerVisibility.TryGetValue(layer, out var isLayerVisible) && instance.IsLayerVisible != isLayerVisible) {
          var updated = instance with {
            IsLayerVisible = isLayerVisible
          };
          result[instance] = updated;
        }
      }
      return result;
    }

    /// <summary>
    /// Array.ConvertAll keeps face order. Faces without a replacement are kept as they are.
    /// </summary>
    private static ExportedModelContent GetReplacedContent(ExportedModelContent content, Dictionary<ExportedFace, ExportedFace> replacements) {
      if (content is ExportedGeometry geometry && replacements.Count > 0) {
        var faces = Array.ConvertAll(geometry.Faces, x => replacements.TryGetValue(x, out var updated) ? updated : x);
        return geometry with {
          Faces = faces
        };
      }
      return content;
    }

    /// <summary>
    /// Returns the original array when there is nothing to replace.
    /// </summary>
    private static ExportedModelInstance[] GetReplacedInstances(ExportedModelInstance[] instances, Dictionary<ExportedModelInstance, ExportedModelInstance> replacements) {
      if (replacements.Count > 0) {
        return Array.ConvertAll(instances, x => replacements.TryGetValue(x, out var updated) ? updated : x);
      } else {
        return instances;
      }
    }

    /// <summary>
    /// Example: face 9 removed and face 7 modified gives the id set {9, 7}. Both leave the
    /// definition, and only 7 is parsed back in later.
    /// </summary>
    private ExportedModelDefinition CreateDefinitionWithoutRemovedEntities(ExportedModelDefinition definition, ChangedGeometry changedGeometry) {
      var removedExportIds = changedGeometry.RemovedEntityIds.Select(x => x.Id)
        .Concat(changedGeometry.ModifiedEntities.Select(x => x.Entity.Id))
        .Select(x => new ExportId(x)).ToHashSet();
      return CreateDefinitionWithout(definition, removedExportIds);
    }

    /// <summary>
    /// A modified entity whose id is also in the removed list is not reparsed. Added entities are
    /// always passed on, and deleted ones are filtered out during parsing. New faces and instances
    /// are appended after the existing ones.
    /// </summary>
    private ExportedModelDefinition CreateDefinitionWithAddedEntities(ExportedModelDefinition definition, ChangedGeometry changedGeometry, GlmSharp.dmat4 transform, IComponentDefinitions components) {
      var addedFaces = new List<ExportedFace>();
      var addedInstances = new List<ExportedModelInstance>();
      var removed = changedGeometry.RemovedEntityIds.Select(x => x.Id).ToHashSet();
      var addedEntities = changedGeometry.ModifiedEntities.Where(x => !removed.Contains(x.Entity.Id))
          .Concat(changedGeometry.AddedEntities).Select(x => x.Entity).ToList();
      ParseAddedEntities(addedEntities, transform, components, addedFaces, addedInstances);
      var definitionWithAddedFaces = CreateDefinitionWithAddedFaces(definition, addedFaces);
      return CreateDefinitionWithAddedSubInstances(definitionWithAddedFaces, addedInstances);
    }

    /// <summary>
    /// Deleted entities and any type other than face, component instance, group or image (edges,
    /// for example) produce nothing. Faces are transformed point-wise. Instances, groups and images
    /// get transform * own transformation, so the host transform is applied after their own.
    /// </summary>
    private void ParseAddedEntities(IEnumerable<IEntity> addedEntities, GlmSharp.dmat4 transform, IComponentDefinitions components,
        ICollection<ExportedFace> addedFaces, ICollection<ExportedModelInstance> addedInstances) {
      foreach (var entity in addedEntities) {
        if (entity.IsDeleted) continue;
        switch (entity) {
          case IFace face:
            var parsedFace = _geometryParser.ParseFace(face);
            var transformed = parsedFace.CreateTransformed(transform);
            addedFaces.Add(transformed);
            break;
          case IComponentInstance componentInstance:
            var parsedInstance = _geometryParser.ParseInstance(components, componentInstance, CancellationToken.None, "");
            parsedInstance = parsedInstance with { Transformation = transform * parsedInstance.Transformation };
            addedInstances.Add(parsedInstance);
            break;
          case IGroup group:
            var parsedGroup = _geometryParser.ParseGroup(components, group, CancellationToken.None, null);
            parsedGroup = parsedGroup with { Transformation = transform * parsedGroup.Transformation };
            addedInstances.Add(parsedGroup);
            break;
          case IImage image:
            var parsedImage = _geometryParser.ParseImage(components, image, CancellationToken.None);
            parsedImage = parsedImage with { Transformation = transform * parsedImage.Transformation };
            addedInstances.Add(parsedImage);
            break;
        }
      }
    }

    /// <summary>
    /// The local function creates a host's bucket on first use. A host appears in the result only
    /// if it has at least one added, modified or removed entry.
    /// </summary>
    private Dictionary<IEntitiesHost, ChangedGeometry> GroupChangedGeometryByHost(ChangedGeometry geometry) {
      var result = new Dictionary<IEntitiesHost, ChangedGeometry>();
      ChangedGeometry Get(IEntitiesHost x) {
        if (!result.TryGetValue(x, out var f)) result[x] = f = new ChangedGeometry();
        return f;
      }
      foreach (var x in geometry.AddedEntities)
        Get(x.Host).AddedEntities.Add(x);
      foreach (var x in geometry.ModifiedEntities)
        Get(x.Host).ModifiedEntities.Add(x);
      foreach (var x in geometry.RemovedEntityIds)
        Get(x.Host).RemovedEntityIds.Add(x);
      return result;
    }

    /// <summary>
    /// Modified behaviors are applied one after another to the same geometry, so the last one
    /// determines the billboard setting. Content other than geometry is returned unchanged.
    /// </summary>
    private ExportedModelDefinition CreateDefinitionWithChangedBehavior(ExportedModelDefinition definition, ChangedGeometry changedGeometry) {
      if (definition.Content is ExportedGeometry geometry) {
        foreach (var modified in changedGeometry.ModifiedEntities.Select(x => x.Entity).OfType<IBehavior>()) {
          geometry = CreateGeometryWithBehavior(geometry, modified);
        }
        return definition with { Content = geometry };
      }
      return definition;
    }

    /// <summary>
    /// AlwaysFaceCamera false gives Off. True with ShadowsFaceSun gives Fixed. True without it
    /// gives Screen. The input is returned unchanged when the setting already matches.
    /// </summary>
    private ExportedGeometry CreateGeometryWithBehavior(ExportedGeometry geometry, IBehavior behavior) {
      var display = behavior.AlwaysFaceCamera
        ? behavior.ShadowsFaceSun ? BillboardConfiguration.Fixed : BillboardConfiguration.Screen
        : BillboardConfiguration.Off;
      if (geometry.BillboardConfiguration == display) {
        return geometry;
      }

      var updatedGeometry = geometry with { BillboardConfiguration = display };
      return updatedGeometry;
    }

    /// <summary>
    /// The HashSet parses each modified material once, even if it is listed repeatedly. Removals
    /// run after updates, so a material that is both modified and removed ends up removed.
    /// </summary>
    public void Execute(IModifiableMaterialsCollection materials, ChangedMaterials changedMaterials) {
      foreach (var modifiedMaterial in new HashSet<IMaterial>(changedMaterials.ModifiedMaterials)) {
        var material = _materialParser.ParseMaterial(modifiedMaterial, TextureSourceOption.Original);
        materials.AddOrUpdate(new ExportId(modifiedMaterial.Id), material);
      }

      foreach (var removedMaterial in changedMaterials.RemovedMaterialIds) {
        materials.Remove(new ExportId(removedMaterial));
      }
    }

    /// <summary>
    /// Example: an edge shared by faces A and B is modified, so A and B join the modified set under
    /// the edge's host. They are then stripped and reparsed with it.
    /// </summary>
    private ChangedGeometry GetChangedGeometryPlusAdjacentFaces(ChangedGeometry transaction) {
      var adjacent = transaction.ModifiedEntities.Concat(transaction.AddedEntities).SelectMany(containedEntity => {
        var adjacentFaces = GetAdjacentFaces(containedEntity.Entity);
        return adjacentFaces.Select(entity => new HostedEntity(entity, containedEntity.Host));
      });
      return GetChangedGeometryPlusModifiedEntities(transaction, adjacent);
    }

    /// <summary>
    /// Builds a new change set and leaves the input untouched. Entities that are also added are
    /// taken out of modified, so nothing is parsed twice. Duplicate modified entries collapse
    /// through the HashSet.
    /// </summary>
    private ChangedGeometry GetChangedGeometryPlusModifiedEntities(ChangedGeometry transaction, IEnumerable<HostedEntity> modifiedEntities) {
      var modified = new HashSet<HostedEntity>(transaction.ModifiedEntities.Concat(modifiedEntities));
      modified.ExceptWith(transaction.AddedEntities);
      var newGeometryChanges = new ChangedGeometry();
      newGeometryChanges.AddedEntities.AddRange(transaction.AddedEntities);
      newGeometryChanges.ModifiedEntities.AddRange(modified);
      newGeometryChanges.RemovedEntityIds.AddRange(transaction.RemovedEntityIds);
      return newGeometryChanges;
    }

    private static IEnumerable<IEntity> GetAdjacentFaces(IEntity entity) {
      // Deleted entities contribute no neighbours.
      if (entity.IsDeleted) return Enumerable.Empty<IEntity>();
      return entity switch {
        IFace face => face.AdjacentFaces(),
        IEdge edge => edge.AdjacentFaces(),
        _ => Enumerable.Empty<IEntity>()
      };
    }

    /// <summary>
    /// Every component instance, group and image directly inside the innermost open context, or at
    /// the model top level when nothing is open, is marked modified. This forces a reparse after
    /// undo or redo.
    /// </summary>
    private ChangedGeometry GetChangedGeometryPlusAllInstancesOfActiveEditContext(ChangedGeometry changedGeometry, SketchupTransactionChanges transactionChanges) {
      var modifiedEntities = new List<HostedEntity>();

      var activePath = transactionChanges.Model.GetActivePath();
      var entities = activePath.Length > 0 ? GetEntitiesOfGroupOrInstance(activePath.Last()) : transactionChanges.Model.Entities;
      // Enumerates a snapshot array rather than the live entities collection.
      foreach(var entity in entities.ToArray()) {
        if (entity is IComponentInstance or IGroup or IImage) {
          modifiedEntities.Add(new HostedEntity(entity, entities.Parent));
        }
      }
      return GetChangedGeometryPlusModifiedEntities(changedGeometry, modifiedEntities);
    }

    /// <summary>
    /// GetEditTransform receives null on the top-level path.
    /// </summary>
    private GlmSharp.dmat4 GetTransformationForEntitiesHost(IEntitiesHost entitiesHost) {
      return _editTransformCache.GetEditTransform(entitiesHost).Inverse;
    }

    /// <summary>
    /// Anything that is not a group is cast to IComponentInstance, so any other entity here throws
    /// InvalidCastException.
    /// </summary>
    private IEntities GetEntitiesOfGroupOrInstance(IEntity entity) {
      return entity switch {
        IGroup group => group.Definition.Entities,
        _ => ((IComponentInstance)entity).Definition.Entities
      };
    }

    /// <summary>
    /// Faces and sub-instances are filtered with the same id set.
    /// </summary>
    private ExportedModelDefinition CreateDefinitionWithout(ExportedModelDefinition definition, ISet<ExportId> entityIds) {
      var definitionWithoutFaces = CreateDefinitionWithoutFaces(definition, entityIds);
      return CreateDefinitionWithoutSubInstances(definitionWithoutFaces, entityIds);
    }

    /// <summary>
    /// Returns the original definition when no face matched, so unchanged definitions are not
    /// copied.
    /// </summary>
    private ExportedModelDefinition CreateDefinitionWithoutFaces(ExportedModelDefinition definition, ISet<ExportId> entityIds) {
      if (definition.Content is ExportedGeometry geometry) {
        var faces = geometry.Faces.ToList();
        if (faces.RemoveAll(x => entityIds.Contains(x.Id)) == 0) return definition;
        var updatedGeometry = geometry with {
          Faces = faces.ToArray()
        };
        return definition with { Content = updatedGeometry };
      }
      return definition;
    }

    /// <summary>
    /// Likewise returns the original definition when no sub-instance id matched.
    /// </summary>
    private ExportedModelDefinition CreateDefinitionWithoutSubInstances(ExportedModelDefinition definition, ISet<ExportId> entityIds) {
      var instances = definition.SubInstances.ToList();
      if (instances.RemoveAll(x => entityIds.Contains(x.Id)) == 0) return definition;
      return definition with { SubInstances = instances.ToArray() };
    }

    /// <summary>
    /// Added faces are kept only when the content is geometry. For other content they are not
    /// added.
    /// </summary>
    private ExportedModelDefinition CreateDefinitionWithAddedFaces(ExportedModelDefinition definition, IList<ExportedFace> faces) {
      if (faces.Count > 0 && definition.Content is ExportedGeometry geometry) {
        var updatedGeometry = geometry with {
          Faces = geometry.Faces.Concat(faces).ToArray()
        };
        return definition with { Content = updatedGeometry };
      }
      return definition;
    }

    private ExportedModelDefinition CreateDefinitionWithAddedSubInstances(ExportedModelDefinition definition, IList<ExportedModelInstance> instances) {
      return instances.Count == 0 ? definition : definition with { SubInstances = definition.SubInstances.Concat(instances).ToArray() };
    }

    /// <summary>
    /// Refreshes light or sound content from the attributes stored on the component definition.
    /// When no attributes are stored, the serializer returns null and the existing content is kept.
    /// A light also receives the definition's PersistentId.
    /// </summary>
    private ExportedModelDefinition CreateDefinitionWithChangedCustomObject(ExportedModelDefinition definition, IComponentDefinition componentDefinition) {
      switch (definition.Content) {
        case ExportedLight:
          var serializedLight = _lightAttributesSerializer.ReadFrom(componentDefinition);
          if (serializedLight is null) {
            return definition;
          }
          return definition with { Content = serializedLight.ConvertToExportedLight(componentDefinition.PersistentId) };
        case ExportedSound:
          var serializedSound = _soundAttributesSerializer.ReadFrom(componentDefinition);
          if (serializedSound is null) {
            return definition;
          }
          return definition with { Content = serializedSound.ConvertToExportedSound() };
        default:
          return definition;
      }
    }
  }
}
