/*
 * Applies create, modify and delete requests for placed assets inside one named model operation.
 * Each request is dispatched by its type. Modify and delete find their target by reverse-mapping
 * an instance id to a tree path through the world context, then resolving entity ids along that
 * path. Transformations are converted into model space, and for modify made relative to the parent
 * chain, before being written. Failures are recorded per request, so one bad request doesn't stop
 * the others.
 */
using Eltador.Cad.Assets;
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.FlatWorld;
using Eltador.Localization;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.Plugin.RenderingSync.Geometry;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eltador.Sketchup.Plugin.Assets;

public class AssetModificator(
    AssetAttributeSerializer assetAttributeSerializer
    , IEltadorAssetManager eltadorAssetManager
    , ParametricOptionsSerializer parametricOptionsSerializer)
{
    /// <summary>
    /// Largest per-axis scale that ConvertToSketchupSpace accepts.
    /// </summary>
    private const double MaxScale = 1e7;

    public AssetOperationResult[] ExecuteAssetOperations(IModel model, IProgress<int>? progress, FlatWorldContext worldContext, params ICadAssetOperation[] operations)
    {
        return model.RunOperation(global::Eltador.Localization.Assets.Modification_ModifyAssets_Title, () =>
        {
            // Exits every nested editing context. The check below throws if one remains.
            while (model.CloseActive())
            {
            }

            if (model.GetActivePath().Length is not 0)
            {
                throw new InvalidOperationException("Cannot close active Path");
            }

            var operationResults = new List<AssetOperationResult>();

            // Results line up with operations by index. An exception becomes that entry's result
            // and processing continues.
            foreach (var operation in operations)
            {
                try
                {
                    Execute(model, operation, worldContext);
                    operationResults.Add(AssetOperationResult.Success);
                }
                catch (Exception exception)
                {
                    operationResults.Add(AssetOperationResult.Exception(exception));
                }

                // Reports the number of operations handled so far, failed ones included.
                progress?.Report(operationResults.Count);
            }

            return operationResults.ToArray();
        });
    }

    private void Execute(IModel model, ICadAssetOperation operation, FlatWorldContext worldContext)
    {
        switch (operation)
        {
            case CreateOperation createOperation:
                Create(model, createOperation);
                break;

            case DeleteOperation deleteOperation:
                Delete(model, deleteOperation, worldContext);
                break;

            case ModifyOperation modifyOperation:
                Modify(model, modifyOperation, worldContext);
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(operation));
        }
    }

    internal void Create(IModel model, CreateOperation createOperation)
    {
        var assetDefinition = GetOrCreateAssetComponentDefinition(model, createOperation);
        var transformation = ConvertToSketchupSpace(createOperation.Transformation);

        // New instances always go into the model's top-level entities.
        var instance = model.Entities.AddInstance(assetDefinition, transformation);

        // Options are written on the instance, not on the shared definition.
        parametricOptionsSerializer.WriteTo(instance, createOperation.ParametricOptionsData);
    }

    internal void Modify(IModel model, ModifyOperation modifyOperation, FlatWorldContext worldContext)
    {
        var treePath = worldContext.ReverseMapInstanceId(modifyOperation.AssetInstanceId);
        var entities = FindEntities(model, treePath);
        // The last entity on the path is the asset instance, and those before it are its parents.
        var instanceEntity = entities.Last();
        var assetInstance = ToAssetComponentInstance(instanceEntity);

        // Example: a parent translated by 10 and a requested world translation of 15 give a local
        // translation of 5.
        assetInstance.Transformation = CalculateTargetTransformation(modifyOperation.Transformation, entities);

        parametricOptionsSerializer.WriteTo(assetInstance, modifyOperation.ParametricOptionsData);
    }

    internal void Delete(IModel model, DeleteOperation deleteOperation, FlatWorldContext worldContext)
    {
        var treePath = worldContext.ReverseMapInstanceId(deleteOperation.AssetInstanceId);
        var entity = FindEntityToBeDeleted(model, treePath);
        // The instance is erased from its direct parent's contents, or from the top level when the
        // parent is the root node.
        var entities = FindParentEntities(model, treePath);
        var assetInstance = ToAssetComponentInstance(entity);

        entities.EraseEntities(assetInstance);
    }

    private IEntity[] FindEntities(IModel model, TreePath treePath)
    {
        // The first path node is the root and is skipped. Every other node's id must be an
        // EntityId or the cast throws.
        var entityIds = treePath.PathFromRootToLeaf.Skip(1).Select(id => (EntityId)id.Id).ToArray();

        return model.FindEntityById(entityIds);
    }

    private dmat4 CalculateTargetTransformation(dmat4 eltadorTransformation, IEntity[] entities)
    {
        // All entities except the leaf. For a top-level instance this is empty, so the parent
        // transformation is identity.
        var parentEntities = entities.Take(entities.Length - 1);
        var parentTransformation = GetWorldTransformation(parentEntities);
        var operationTransformation = ConvertToSketchupSpace(eltadorTransformation);

        return parentTransformation.Inverse * operationTransformation;
    }

    private IComponentDefinition GetOrCreateAssetComponentDefinition(IModel model, CreateOperation createOperation)
    {
        if (!eltadorAssetManager.TryGetAssetComponentDefinition(model, createOperation.Asset, out var assetComponentDefinition))
        {
            assetComponentDefinition = eltadorAssetManager.CreateAssetComponentDefinition(model, createOperation.Asset);
        }

        return assetComponentDefinition;
    }

    private dmat4 ConvertToSketchupSpace(dmat4 transformation)
    {
        // Each column length is the scale along that axis. For example, column (0,3,4) has scale
        // 5.
        var scale0 = transformation.Column0.xyz.Length;
        var scale1 = transformation.Column1.xyz.Length;
        var scale2 = transformation.Column2.xyz.Length;

        if (scale0 > MaxScale || scale1 > MaxScale || scale2 > MaxScale)
        {
            // The exception becomes this operation's result in ExecuteAssetOperations.
            throw new InvalidOperationException($"Requested scale exceeds the CADs scale factor limit of {MaxScale}\"");
        }

        var eltadorToWcs = SketchupGeometryParser.WorldTransformationInverse;
        var wcsToEltador = SketchupGeometryParser.WorldTransformation;

        // Places the matrix between the inverse and the forward world transformation from
        // SketchupGeometryParser, which re-expresses the same placement in model space.
        return eltadorToWcs * transformation * wcsToEltador;
    }

    private dmat4 GetWorldTransformation(IEnumerable<IEntity> entities)
    {
        var transformation = dmat4.Identity;

        foreach (var entity in entities)
        {
            // Multiplies root first, so nesting composes as parent·child. A group translated by 10
            // holding an instance translated by 5 gives 15.
            transformation *= GetTransformation(entity);
        }

        return transformation;
    }

    private IEntity FindEntityToBeDeleted(IModel model, TreePath treePath)
    {
        var entityId = (EntityId)treePath.PathFromRootToLeaf.Last().Id;

        return model.FindEntityById(entityId).First();
    }

    private IEntities FindParentEntities(IModel model, TreePath treePath)
    {
        var pathFromRootToLeaf = treePath.PathFromRootToLeaf;
        // The second-to-last node is the parent, so the path needs at least two nodes.
        var parentEntityId = pathFromRootToLeaf[pathFromRootToLeaf.Length - 2].Id;
        // A parent whose id is not an EntityId is treated as the root, whose contents are the
        // model's top-level entities.
        if (parentEntityId is EntityId entityId)
        {
            var parentEntity = model.FindEntityById(entityId).First();

            return GetSubEntities(parentEntity);
        }

        return model.Entities;
    }

    private IComponentInstance ToAssetComponentInstance(IEntity entity)
    {
        if (entity is not IComponentInstance componentInstance)
        {
            throw new ArgumentException("Entity is not a component instance.", nameof(entity));
        }

        // Only instances whose definition carries asset metadata pass, so modify and delete never
        // touch ordinary components.
        var serializedMetadata = assetAttributeSerializer.ReadFrom(componentInstance.Definition);
        if (serializedMetadata is null)
        {
            throw new ArgumentException("Entity is not an Eltador asset.", nameof(entity));
        }

        return componentInstance;
    }

    private static IEntities GetSubEntities(IEntity entity)
    {
        // Groups hold their entities directly, while component instances reach them through their
        // definition.
        return entity switch
        {
            IComponentInstance componentInstance => componentInstance.Definition.Entities,
            IGroup group => group.Entities,
            _ => throw new ArgumentOutOfRangeException(nameof(entity))
        };
    }

    private static dmat4 GetTransformation(IEntity entity)
    {
        return entity switch
        {
            IComponentInstance componentInstance => componentInstance.Transformation,
            IGroup group => group.Transformation,
            _ => throw new ArgumentOutOfRangeException(nameof(entity))
        };
    }
}
