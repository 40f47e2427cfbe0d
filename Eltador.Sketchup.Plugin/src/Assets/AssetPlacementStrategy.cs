/*
 * Places a library asset into the active model by starting the host's component placement on the
 * CAD dispatcher, then returns a task that stays pending until placement ends. While placement
 * runs it observes the model, its tools and the entities collection being edited, so each new
 * instance of the asset's definition gets its parametric options written and raises AssetPlaced. A
 * change of active tool removes the observers and completes the task as succeeded, and opening a
 * document completes it as canceled. The run's state lives in _placementExecution and
 * _observedEntities, which PlaceAssetAsync sets and the end of the run clears.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Eltador.Cad.Assets;
using Eltador.Cad.Documents;
using Eltador.Localization;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.Plugin.Views;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;

namespace Eltador.Sketchup.Plugin.Assets
{
    public class AssetPlacementStrategy : IAssetPlacementStrategy, IToolsObserver, IModelObserver, IEntitiesObserver
    {
        private readonly ICadDispatcher _dispatcher;
        private readonly ISketchup _sketchup;
        private readonly IEltadorAssetManager _assetManager;
        private readonly ParametricOptionsSerializer _parametricOptionsSerializer;
        private readonly AssetAttributeSerializer _assetAttributeSerializer;

        /// <summary>
        /// Current placement run, or null when none is pending; its CompletionSource backs the task
        /// returned by PlaceAssetAsync.
        /// </summary>
        private AssetPlacementExecution _placementExecution;
        /// <summary>
        /// Entities collection of the model root or of the group or component being edited,
        /// whichever receives newly placed instances.
        /// </summary>
        private IEntities? _observedEntities;

        /// <summary>
        /// Compared with the new tool id when placement ends, to decide whether the result consumes
        /// the tool.
        /// </summary>
        private const int SelectionToolId = 21022;

        public event EventHandler<AssetPlacedEventArgs>? AssetPlaced;


        public AssetPlacementStrategy(
            ICadDispatcher dispatcher,
            ISketchup sketchup,
            IEltadorAssetManager assetManager,
            ISketchupDocuments documents,
            ParametricOptionsSerializer parametricOptionsSerializer,
            AssetAttributeSerializer assetAttributeSerializer)
        {
            _dispatcher = dispatcher;
            _sketchup = sketchup;
            _assetManager = assetManager;
            _parametricOptionsSerializer = parametricOptionsSerializer;
            _assetAttributeSerializer = assetAttributeSerializer;

            // A pending placement ends as canceled, without reporting, when another document
            // starts opening.
            documents.DocumentOpening += (_, _) => CancelCurrentPlacement();
        }


        public string DisplayName => string.Empty;
        public string? PlacementMode => null;


        public async Task<AssetPlacementResult> PlaceAssetAsync(PlaceableAsset asset, string? parametricOptionsData)
        {
            if (OperatingSystem.IsMacOS())
                MacOsApplication.Activate();

            try
            {
                // All model access runs inside this dispatched block, which is flagged as
                // user-initiated.
                await _dispatcher.InvokeAsync(() =>
                {
                    var model = _sketchup.ActiveModel;
                    var assetComponentDefinition = GetOrCreateAssetComponentDefinition(model, asset);

                    model.PlaceComponent(assetComponentDefinition, true);
                    model.AddObserver((IModelObserver)this);
                    model.AddObserver((IToolsObserver)this);
                    ObserveActiveEntities(model);

                    _sketchup.SetStatusText(SketchUp.Assets_Placement_HelpText);

                    // The run is recorded only after placement has started and the observers are
                    // in place.
                    _placementExecution = new()
                    {
                        Asset = asset,
                        ParametricOptionsData = parametricOptionsData,
                        CompletionSource = new()
                    };
                }, DispatchSource.User);
                // Only OnActiveToolChanged or CancelCurrentPlacement complete this, so the await
                // lasts until the user leaves the placement tool or a document opens.
                return await _placementExecution.CompletionSource.Task;
            }
            catch (Exception exception)
            {
                // Failures inside the dispatched block, such as creating the definition, become a
                // failed result that asks for the error to be reported.
                return AssetPlacementResult.CreateFailed(reportError: true, exception.Message);
            }
        }

        /// <summary>
        /// Reuses a definition already tagged with this asset's id and source; otherwise it builds
        /// one inside a model operation named after the asset.
        /// </summary>
        private IComponentDefinition GetOrCreateAssetComponentDefinition(IModel model, PlaceableAsset asset)
        {
            if (_assetManager.TryGetAssetComponentDefinition(model, asset, out var assetComponentDefinition))
                return assetComponentDefinition;

            return model.RunOperation(string.Format(SketchUp.Assets_Placement_CreateDefinition_HelpText, asset.Name), () =>
            {
                return _assetManager.CreateAssetComponentDefinition(model, asset);
            });
        }

        /// <summary>
        /// Groups expose their definition directly, and any other entity is cast to a component
        /// instance, so an entity of another kind throws InvalidCastException.
        /// </summary>
        private IEntities GetEntitiesOfGroupOrInstance(IEntity entity)
        {
            return entity switch
            {
                IGroup group => group.Definition.Entities,
                _ => ((IComponentInstance)entity).Definition.Entities,
            };
        }


        /// <summary>
        /// Any tool change ends the run. All three observers are removed before the result is set,
        /// and consumeTool is true only when the new tool id equals SelectionToolId.
        /// </summary>
        public void OnActiveToolChanged(int activeToolId, string activeToolName)
        {
            var model = _sketchup.ActiveModel;
            model.RemoveObserver((IModelObserver)this);
            model.RemoveObserver((IToolsObserver)this);
            // Relies on ObserveActiveEntities having set this during PlaceAssetAsync.
            _observedEntities!.RemoveObserver(this);
            _observedEntities = null;

            // The null check leaves nothing to complete when the run was already canceled.
            _placementExecution?.CompletionSource.SetResult(AssetPlacementResult.CreateSucceeded(consumeTool: activeToolId == SelectionToolId));
            _placementExecution = null;
        }

        private void CancelCurrentPlacement()
        {
            _placementExecution?.CompletionSource.SetResult(AssetPlacementResult.CreateCanceled(reportCancel: false));
            _placementExecution = null;
        }

        /// <summary>
        /// Entering or leaving a group moves the observer to the entities collection that now
        /// receives new instances.
        /// </summary>
        public void OnActivePathChanged(IModel model)
        {
            _observedEntities!.RemoveObserver(this);
            ObserveActiveEntities(model);
        }

        private void ObserveActiveEntities(IModel model)
        {
            // For an active path [component, group], the last entry (the group) supplies the
            // observed entities; an empty path falls back to the model root.
            var activeModel = model.GetActivePath().LastOrDefault();
            _observedEntities = activeModel is not null
                ? GetEntitiesOfGroupOrInstance(activeModel)
                : model.Entities;
            _observedEntities.AddObserver(this);
        }

        /// <summary>
        /// Fires for every added entity, and each matching instance is handled separately, so every
        /// copy placed in one run is tagged and reported.
        /// </summary>
        public void OnElementAdded(IEntities entities, IEntity entity)
        {
            if (_placementExecution is null || !TryGetPlacedAssetInstance(entity, out var componentInstance))
                return;

            WriteParametricOptions(componentInstance);
            RaiseAssetPlacedEvent();
        }

        /// <summary>
        /// Matches by the asset id read from the instance's definition, so both a reused and a
        /// newly created definition qualify. The asset source is not compared here, and a
        /// definition without data fails the tuple pattern.
        /// </summary>
        private bool TryGetPlacedAssetInstance(IEntity entity, out IComponentInstance? componentInstance)
        {
            if (entity is not IComponentInstance instance)
            {
                componentInstance = null;
                return false;
            }

            var data = _assetAttributeSerializer.ReadFrom(instance.Definition);
            if (data is (var guid, _) && guid == _placementExecution.Asset.Id)
            {
                componentInstance = instance;
                return true;
            }

            componentInstance = null;
            return false;
        }

        private void WriteParametricOptions(IComponentInstance instance)
        {
            // Nothing is written when no parametric options were given; otherwise they are written
            // in a transparent operation rather than a named one.
            if (_placementExecution.ParametricOptionsData is { } parametricOptionsData)
            {
                instance.Model.RunTransparentOperation(() =>
                {
                    _parametricOptionsSerializer.WriteTo(instance, parametricOptionsData);
                });
            }
        }

        private void RaiseAssetPlacedEvent()
        {
            var asset = _placementExecution.Asset;
            // Passing this strategy lets listeners such as SketchupAssets see which strategy
            // placed the asset.
            AssetPlaced?.Invoke(this, new AssetPlacedEventArgs
            {
                AssetId = asset.Id,
                AssetSource = asset.AssetSource,
                Strategy = this,
            });
        }

        #region Unused
        /// <summary>
        /// Empty handlers required by the observer interfaces; only tool changes, active path
        /// changes and added elements are acted on.
        /// </summary>
        public void OnPostSaveModel(IModel model)
        {
        }

        public void OnPreSaveModel(IModel model)
        {
        }

        public void OnTransactionAbort(IModel model)
        {
        }

        public void OnTransactionEmpty(IModel model)
        {
        }

        public void OnTransactionRedo(IModel model)
        {
        }

        public void OnTransactionStart(IModel model)
        {
        }

        public void OnTransactionCommit(IModel model)
        {
        }

        public void OnTransactionUndo(IModel model)
        {
        }

        public void OnElementModified(IEntities entities, IEntity entity)
        {
        }

        public void OnElementRemoved(IEntities entities, EntityId entityId)
        {
        }

        public void OnEraseEntities(IEntities entities)
        {
        }
        #endregion


        #region Nested Types
        /// <summary>
        /// One placement run, holding the asset, its optional parametric options and the source
        /// that completes PlaceAssetAsync's task.
        /// </summary>
        private class AssetPlacementExecution
        {
            public required PlaceableAsset Asset { get; init; }
            public required string? ParametricOptionsData { get; init; }
            public required TaskCompletionSource<AssetPlacementResult> CompletionSource { get; init; }
        }
        #endregion
    }
}
