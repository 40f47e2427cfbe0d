/*
 * Mirrors an open SketchUp model into a live render viewport. Initialize or an export call picks a
 * document. SwitchToModel then registers this object on the model, its collections, active view,
 * shadow info and every definition, and ExecuteFullExport parses geometry, materials, camera, sun
 * and section cut into the world tree and materials collection. After that, entity, material and
 * layer callbacks only record into one shared SketchupTransactionChanges batch, which commit, undo
 * or redo hands to the transaction executor before the updated world is pushed. View, shadow,
 * rendering option and scene-frame callbacks send camera, sun, section plane and visibility
 * directly, skipping values equal to the last ones sent, and DisableObservers suspends most of
 * this while the session itself edits the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eltador.Cad;
using Eltador.Cad.Assets;
using Eltador.Cad.Bim;
using Eltador.Cad.Documents;
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.FlatWorld;
using Eltador.Cad.Materials;
using Eltador.Cad.RenderingSync;
using Eltador.Cad.Semantics;
using Eltador.Cad.Views;
using Eltador.Sketchup.Plugin.Assets;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.Plugin.Materials;
using Eltador.Sketchup.Plugin.RenderingSync.Geometry;
using Eltador.Sketchup.Plugin.RenderingSync.Observers;
using Eltador.Sketchup.Plugin.Views;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;
using Eltador.WorldExport;
using GlmSharp;
using ISketchupMaterialParser = Eltador.Sketchup.Plugin.Materials.ISketchupMaterialParser;

namespace Eltador.Sketchup.Plugin.RenderingSync;

/// <summary>
/// One object serves both as the session the rendering side calls and as the observer for every
/// SketchUp event kind below, so all callbacks share the same fields and pending batch.
/// </summary>
public class SketchupRenderingSession : ISketchupRenderingSession, IModelObserver, IViewObserver, IShadowInfoObserver,
    IToolsObserver, IDefinitionsObserver, IEntitiesObserver, IMaterialsObserver, ILayersObserver,
    IRenderingOptionsObserver, IFrameChangeObserver
{
    /// <summary>
    /// One context instance is passed into every FlatWorldHandle this session creates, so all world
    /// handles sent to the viewport refer to the same context.
    /// </summary>
    public FlatWorldContext WorldContext { get; } = new();

    private readonly ICadDispatcher _dispatcher;
    private readonly CurrentRenderingStateProvider _currentRenderingStateProvider;
    private readonly ISketchupDocuments _documents;
    private readonly ISketchupViews _views;
    private readonly ISynchronizedLiveViewport _liveViewport;
    private readonly ILogger _logger;
    private readonly IModifiableWorldTree _world;
    private readonly IModifiableMaterialsCollection _materials;
    private readonly SketchupGeometryParser _geometryParser;
    private readonly ISketchupMaterialParser _materialParser;
    private readonly ISketchupViewParser _viewParser;
    private readonly ISketchupSunParser _sunParser;
    private readonly SketchupTransactionExecutor _transactionExecutor;
    private readonly RenderInstancesObserver _renderInstancesObserver;
    private readonly ISketchupExportIdGenerator _exportIdGenerator;
    private readonly AssetModificator _assetModificator;
    private readonly ISketchup _sketchup;
    private readonly IExternalDocumentFileWatchers _externalDocumentFileWatchers;
    private readonly IWorldGraphDebugger _worldGraphDebugger;

    /// <summary>
    /// Batch of changes gathered by callbacks until commit, undo or redo; null when nothing is
    /// pending. A start replaces it, abort and empty transactions drop it, GetTransactionChanges
    /// creates it on demand, and TriggerDiffUpdate clears it after applying.
    /// </summary>
    internal SketchupTransactionChanges? TransactionChanges;

    /// <summary>
    /// Remembers, per entity id, what that entity was last seen glued to. When the entity is
    /// re-glued or removed, the former target can still be marked modified even though the entity
    /// no longer reports it. It is filled for all definition instances on registration and kept
    /// current by the add and modify callbacks.
    /// </summary>
    internal readonly Dictionary<EntityId, IDrawingElement?> GluedToCache = [];
    /// <summary>
    /// Ids of materials as recorded when they were added, because a remove callback may pass a null
    /// or deleted material whose id can no longer be read. Only materials reported through
    /// OnMaterialAdd since the last SwitchToModel are in here.
    /// </summary>
    private readonly Dictionary<IMaterial, EntityId> _materialIds = [];
    /// <summary>
    /// Assigned in RegisterObservers together with _model; any method reading either assumes
    /// Initialize or a model switch has already run.
    /// </summary>
    private IView _latestView = null!;
    private IModel _model = null!;
    /// <summary>
    /// Cancelled by StopLiveSyncAsync so that full exports and proxy parsing running with its token
    /// can stop early.
    /// </summary>
    private readonly CancellationTokenSource _cancellationTokenSource;
    /// <summary>
    /// The token is kept separately because the source is disposed at the end of StopLiveSyncAsync,
    /// and reading Token from a disposed source throws.
    /// </summary>
    private readonly CancellationToken _cancellationToken;
    /// <summary>
    /// Last sun position, section plane and resolution sent to the viewport; the Update methods
    /// compare against these so unchanged values are not sent again.
    /// </summary>
    private SunPosition? _latestSunPosition;
    private dvec4? _latestSectionPlane;
    private ivec2? _latestViewportResolution;
    /// <summary>
    /// Handle returned by the application-level AddObserver, needed to remove the frame observer in
    /// UnregisterObservers.
    /// </summary>
    private readonly int _frameChangeObserverId;
    /// <summary>
    /// Set only by ObserversDisabledScope; view, shadow, rendering-option and frame callbacks
    /// return early while it is true, and TriggerDiffUpdate discards the pending batch.
    /// </summary>
    private bool _observersAreDisabled;
    /// <summary>
    /// True once a definition's entities observer has been attached after the model observer; the
    /// next commit then re-appends the model observer so it stays last.
    /// </summary>
    private bool _entitiesObserversAddedAfterModelObserver;

    public SketchupRenderingSession(
        ICadDispatcher dispatcher,
        CurrentRenderingStateProvider currentRenderingStateProvider,
        ISketchupDocuments documents,
        ISketchupViews views,
        ISynchronizedLiveViewport liveViewport,
        ILogger logger,
        IModifiableWorldTree world,
        IModifiableMaterialsCollection materials,
        SketchupGeometryParser geometryParser,
        SketchupMaterialParser materialParser,
        ISketchupViewParser viewParser,
        ISketchupSunParser sunParser,
        SketchupTransactionExecutor transactionExecutor,
        RenderInstancesObserver renderInstancesObserver,
        ISketchupExportIdGenerator exportIdGenerator,
        AssetModificator assetModificator,
        ISketchup sketchup,
        IExternalDocumentFileWatchers externalDocumentFileWatchers,
        IWorldGraphDebugger worldGraphDebugger)
    {
        _dispatcher = dispatcher;
        _currentRenderingStateProvider = currentRenderingStateProvider;
        _documents = documents;
        _views = views;
        _liveViewport = liveViewport;
        _cancellationTokenSource = new CancellationTokenSource();
        _cancellationToken = _cancellationTokenSource.Token;
        _logger = logger;
        _world = world;
        _materials = materials;
        _geometryParser = geometryParser;
        _materialParser = materialParser;
        _viewParser = viewParser;
        _sunParser = sunParser;
        _transactionExecutor = transactionExecutor;
        _renderInstancesObserver = renderInstancesObserver;
        _exportIdGenerator = exportIdGenerator;
        _assetModificator = assetModificator;
        _sketchup = sketchup;
        _externalDocumentFileWatchers = externalDocumentFileWatchers;
        _worldGraphDebugger = worldGraphDebugger;

        // These subscriptions and the frame observer are made once per session, not per model, and
        // are only removed in UnregisterObservers during Close.
        _renderInstancesObserver.ObserverAttached += OnRenderInstanceObserverAttached;
        _renderInstancesObserver.RenderInstancesUpdated += OnRenderInstancesUpdated;
        _currentRenderingStateProvider.CurrentStateChanged += OnCurrentRenderingStateChanged;

        _frameChangeObserverId = _sketchup.AddObserver((IFrameChangeObserver)this);
    }

    public void Initialize(SketchupDocument document, ExportTarget exportTarget, CancellationToken cancellationToken)
    {
        // The export target, document, viewport and this session are written to the shared state
        // first, so the state already points at this session and document while the full export
        // runs.
        _currentRenderingStateProvider.CurrentState = _currentRenderingStateProvider.CurrentState with
        {
            ExportTarget = exportTarget,
            AreLiveUpdatesPossible = true,
            AreLiveUpdatesEnforced = false,
            RenderedDocument = document,
            LiveViewport = _liveViewport.LiveViewport,
            Session = this
        };

        var state = _currentRenderingStateProvider.CurrentState;
        // AreLiveUpdatesRequested is not assigned above, so the viewport receives whatever value
        // the state already carried.
        _liveViewport.SetAreLiveUpdatesRequested(state.AreLiveUpdatesRequested);

        SwitchToModel(document, cancellationToken);

        // The resolution can only be sent after SwitchToModel, because _model is first assigned
        // there via RegisterObservers.
        UpdateResolution(_model.ActiveView);
    }

    public void Close()
    {
        // The state is reset to the Render target with no document, viewport or session, so later
        // callbacks see HasOpenRenderedDocument as false.
        _currentRenderingStateProvider.CurrentState = _currentRenderingStateProvider.CurrentState with
        {
            ExportTarget = ExportTarget.Render,
            AreLiveUpdatesPossible = true,
            AreLiveUpdatesEnforced = false,
            RenderedDocument = null,
            LiveViewport = null,
            Session = null
        };

        _world.Clear();
        _materials.Clear();

        // File watchers are keyed by the model's UniqueId, so _model must still refer to the
        // rendered model at this point.
        _externalDocumentFileWatchers.RemoveAllModelFileWatchers(_model.UniqueId);

        UnregisterObservers();
    }

    /// <summary>
    /// Cancellation comes first so an export running on the dispatcher can stop, then Close runs on
    /// the dispatcher thread. The source is disposed last, after Close has finished.
    /// </summary>
    public async Task StopLiveSyncAsync()
    {
        await _cancellationTokenSource.CancelAsync();
        await _dispatcher.InvokeAsync(Close);

        _cancellationTokenSource.Dispose();
    }

    public async Task ExportViewportAsync()
    {
        // As in the other public methods, all model access is routed through the CAD dispatcher
        // together with the viewport's event queue rather than run on the caller's thread.
        await _dispatcher.InvokeAndFlushAsync(_liveViewport.EventQueue, () =>
        {
            var document = (SketchupDocument?)_documents.ActiveDocument;

            // Exporting needs an active, still valid model; otherwise the returned task faults
            // with InvalidOperationException.
            if (document is null || !document.Model.IsValid)
            {
                throw new InvalidOperationException();
            }

            ExportDocument(document);
        });
    }

    public async Task ExportDocumentAsync(ICadDocument document)
    {
        await _dispatcher.InvokeAndFlushAsync(_liveViewport.EventQueue, () =>
        {
            var sketchupDocument = (SketchupDocument)document;

            sketchupDocument.VerifyAccess();

            ExportDocument(sketchupDocument);
        });
    }

    /// <summary>
    /// For the document already being rendered, observers stay attached and only the full export is
    /// repeated. Any other document goes through SwitchToModel, which re-registers observers on its
    /// model. On macOS the current model's observers are removed before that switch.
    /// </summary>
    private void ExportDocument(SketchupDocument document)
    {
        if (IsRenderedDocument(document))
        {
            ExecuteFullExport(document, _cancellationToken);

            TryActivateDocument(document);

            return;
        }

        if (OperatingSystem.IsMacOS())
        {
            UnregisterModelObservers();
        }

        SwitchToModel(document, _cancellationToken);

        TryActivateDocument(document);
    }

    /// <summary>
    /// On macOS the application is activated before the dispatcher work runs.
    /// </summary>
    public async Task ExportViewAsync(ICadView view)
    {
        if (OperatingSystem.IsMacOS())
        {
            MacOsApplication.Activate();
        }

        await _dispatcher.InvokeAndFlushAsync(_liveViewport.EventQueue, () =>
        {
            var sketchupView = (ISketchupView)view;

            sketchupView.VerifyAccess();

            var sketchupDocument = (SketchupDocument)view.Document;
            TryActivateDocument(sketchupDocument);

            var page = sketchupView.Page;
            var model = page.Model;

            // The page is selected inside an undo operation with observers disabled. The frame and
            // view callbacks it causes are ignored, and the commit's TriggerDiffUpdate drops its
            // batch; the visibility, camera and sun of the page are sent explicitly below instead.
            using (DisableObservers())
            {
                model.RunOperation(Localization.SketchUp.Pages_SelectPageUndoStep_Name, () => PagesExtensions.SelectPageWithoutAnimation(model.Pages, page));
            }

            // For a different document the full export after the switch covers the new selected
            // page, so the per-page updates below are skipped.
            if (!IsRenderedDocument(sketchupDocument))
            {
                if (OperatingSystem.IsMacOS())
                {
                    UnregisterModelObservers();
                }

                SwitchToModel(sketchupDocument, _cancellationToken);

                return;
            }

            // Section plane, visibility and camera are read from the now-selected page; the camera
            // stays null when the page does not store one.
            var latestSectionPlane = GetVisibleSectionPlane(model);
            var world = ApplyHiddenEntitiesAndLayers(page);
            var latestCamera = page.UseCamera ? _viewParser.ParseCamera(page.Camera, model.ActiveView) : null;
            var environment = model.Environments?.Current;
            if (environment is not null)
            {
                // Observers stay disabled here, so the shadow-info callbacks caused by toggling
                // LinkedSun are ignored and the sun is parsed once afterwards.
                using (DisableObservers())
                {
                    // Update lighting by toggling the LinkedSun attribute - no public API
                    // is currently available to force the lighting recalculation as done by SketchUp.
                    var linkedSun = environment.LinkedSun;
                    environment.LinkedSun = !linkedSun;
                    environment.LinkedSun = linkedSun;
                }
            }
            var latestSunPosition = _sunParser.ParseSunPosition(_model);
            _latestSunPosition = latestSunPosition;
            _latestSectionPlane = latestSectionPlane;

            var viewportContext = ViewportContext.CreateFromView(view);
            var viewContent = new ViewContent
            {
                World = new FlatWorldHandle(world!, WorldContext),
                Camera = latestCamera,
                SunPosition = latestSunPosition,
                GlobalSectionPlanes = latestSectionPlane
            };

            // isCsOnly: true matches the full export, while OnFrameChange initializes the context
            // with the default.
            _liveViewport.InitializeContext(viewportContext, viewContent, isCsOnly: true);
        });
    }

    public async Task SetExportTargetAsync(ExportTarget exportTarget)
    {
        await _dispatcher.InvokeAndFlushAsync(_liveViewport.EventQueue, () =>
        {
            _currentRenderingStateProvider.CurrentState = _currentRenderingStateProvider.CurrentState with
            {
                ExportTarget = exportTarget
            };
        });
    }

    /// <summary>
    /// Only acts on macOS, and only when the document has a non-blank file path; unsaved documents
    /// are left alone.
    /// </summary>
    private void TryActivateDocument(ICadDocument document)
    {
        var filePath = document.Filepath;

        if (OperatingSystem.IsMacOS() && !string.IsNullOrWhiteSpace(filePath))
        {
            _sketchup.OpenFile(filePath);
        }
    }

    public Task SetReportedViewAsync(ICadView view)
    {
        return Task.CompletedTask;
    }

    public Task SetCaptureStateAsync(CaptureState captureState)
    {
        return Task.CompletedTask;
    }

    public async Task SetLiveUpdatesRestrictionAsync(LiveUpdatesRestriction liveUpdatesRestriction)
    {
        await _dispatcher.InvokeAsync(() =>
        {
            // Mapping: SessionEndContent makes live updates impossible and not enforced,
            // TriggeredByTimer makes them impossible but enforced, and Unlimited makes them
            // possible and not enforced. Any other value throws inside the dispatcher call and
            // faults the returned task.
            _currentRenderingStateProvider.CurrentState = liveUpdatesRestriction switch
            {
                LiveUpdatesRestriction.SessionEndContent => _currentRenderingStateProvider.CurrentState with
                {
                    AreLiveUpdatesPossible = false,
                    AreLiveUpdatesEnforced = false
                },
                LiveUpdatesRestriction.TriggeredByTimer => _currentRenderingStateProvider.CurrentState with
                {
                    AreLiveUpdatesPossible = false,
                    AreLiveUpdatesEnforced = true
                },
                LiveUpdatesRestriction.Unlimited => _currentRenderingStateProvider.CurrentState with
                {
                    AreLiveUpdatesPossible = true,
                    AreLiveUpdatesEnforced = false
                },
                _ => throw new ArgumentOutOfRangeException(nameof(liveUpdatesRestriction), liveUpdatesRestriction, null)
            };
        });
    }

    public async Task OverwriteMaterialAsync(ICadMaterial material, Material data)
    {
        // The type check runs before any dispatcher work, so a non-SketchUp material faults the
        // returned task immediately.
        if (material is not SketchupMaterial sketchupMaterial)
        {
            throw new ArgumentException("Only SketchupMaterials can be overwritten", nameof(material));
        }

        await _dispatcher.InvokeAndFlushAsync(_liveViewport.EventQueue, () =>
        {
            sketchupMaterial.VerifyAccess();
            // Overrides are only accepted for materials of the rendered model; other documents
            // throw DocumentNotRenderedException.
            VerifyIfDocumentIsRendered((SketchupDocument)sketchupMaterial.Document);

            // The material's export id is the key under which the override data replaces or adds
            // the entry in the materials collection.
            var materialId = _exportIdGenerator.Export(sketchupMaterial.Material);

            _materials.AddOrUpdate(materialId, (WorldGraphMaterial)data);

            // Geometry is unchanged; a fresh materials snapshot is sent with the current root
            // instance so the viewport receives the override.
            _liveViewport.SetWorld(new FlatWorldHandle(new ExportedWorld
            {
                Geometry = _world.RootInstance,
                Materials = _materials.CreateSnapshot()
            }, WorldContext));
        });
    }

    /// <summary>
    /// Compares models by reference against the model observers were registered on, not by
    /// document.
    /// </summary>
    private void VerifyIfDocumentIsRendered(SketchupDocument sketchupDocument)
    {
        if (!ReferenceEquals(sketchupDocument.Model, _model))
        {
            throw new DocumentNotRenderedException(sketchupDocument);
        }
    }

    public async Task<AssetOperationResult[]> ExecuteAssetOperationsAsync(IProgress<int> progress,
        params ICadAssetOperation[] operations)
    {
        return await _dispatcher.InvokeAndFlushAsync(_liveViewport.EventQueue, () =>
        {
            // Operations always target the rendered document from the shared state, which must be
            // set when this runs.
            var document = (SketchupDocument?)_currentRenderingStateProvider.CurrentState.RenderedDocument;

            document!.VerifyAccess();

            return _assetModificator.ExecuteAssetOperations(document.Model, progress, WorldContext, operations);
        });
    }

    public Task<IBimElement[]> GetAllBimElementsAsync()
    {
        throw new NotSupportedException();
    }

    public void OnActivePathChanged(IModel model)
    {
        model.GetActivePath();
    }

    public void OnPreSaveModel(IModel model)
    {
    }

    public void OnPostSaveModel(IModel model)
    {
    }

    public void OnTransactionAbort(IModel model)
    {
        TransactionChanges = null;
    }

    /// <summary>
    /// The diff is applied first; only afterwards is the model observer moved to the end when new
    /// definition observers were added during this transaction.
    /// </summary>
    public void OnTransactionCommit(IModel model)
    {
        TriggerDiffUpdate();

        if (_entitiesObserversAddedAfterModelObserver)
        {
            _entitiesObserversAddedAfterModelObserver = false;
            MoveModelObserverToTheEnd(model);
        }
    }

    public void OnTransactionEmpty(IModel model)
    {
        TransactionChanges = null;
    }

    /// <summary>
    /// Redo and undo may arrive without a start callback, so GetTransactionChanges creates a batch
    /// if needed before it is flagged as undo/redo.
    /// </summary>
    public void OnTransactionRedo(IModel model)
    {
        GetTransactionChanges().IsUndoRedo = true;

        TriggerDiffUpdate();
    }

    /// <summary>
    /// A new transaction always starts from an empty batch; leftovers from an earlier one are
    /// dropped and only logged.
    /// </summary>
    public void OnTransactionStart(IModel model)
    {
        if (TransactionChanges is { HasData: true })
        {
            _logger.LogInformation("Discarding non empty sketchup transaction changes.");
        }

        TransactionChanges = new SketchupTransactionChanges();
    }

    public void OnTransactionUndo(IModel model)
    {
        GetTransactionChanges().IsUndoRedo = true;

        TriggerDiffUpdate();
    }

    /// <summary>
    /// Resolution is always checked, the camera is sent only while camera sync is on, and the
    /// section plane is refreshed only while live updates are enabled.
    /// </summary>
    public void OnViewChanged(IView view)
    {
        if (_observersAreDisabled)
        {
            return;
        }

        UpdateResolution(view);

        var state = _currentRenderingStateProvider.CurrentState;

        if (state.IsCameraSyncEnabled)
        {
            var camera = _viewParser.ParseCamera(view.Camera, view);
            _liveViewport.SetCamera(camera);
        }

        if (state.AreLiveUpdatesEnabled)
        {
            UpdateSectionPlane();
        }
    }

    public void OnShadowInfoChanged(IShadowInfo a, ShadowInfoChangeType type)
    {
        if (_observersAreDisabled)
        {
            return;
        }

        // Only changes that can move the sun lead to a reparse; other shadow-info change types are
        // ignored.
        switch (type)
        {
            case ShadowInfoChangeType.SunDirection:
            case ShadowInfoChangeType.Lat:
            case ShadowInfoChangeType.Lon:
            case ShadowInfoChangeType.City:
            case ShadowInfoChangeType.TZOffset:
            case ShadowInfoChangeType.DST:
                UpdateSunPosition();
                break;
        }
    }

    /// <summary>
    /// Rebuilds the whole proxy set: the root must contain exactly one sub-instance matching
    /// IsSkatterContainer (Single throws otherwise), whose sub-instances are replaced by a fresh
    /// parse of the model before the world is resent.
    /// </summary>
    private void OnRenderInstanceObserverAttached(object? sender, EventArgs eventArgs)
    {
        if (!HasOpenRenderedDocument)
        {
            // Document has been closed in the meantime, no use in initializing it.
            return;
        }

        var exportedSkatterContainer = _world.RootInstance.Definition.SubInstances
            .Single(SketchupExportId.IsSkatterContainer).Definition;

        var skatterProxyInstances = _geometryParser.ParseSkatteredProxies(_model,
            _world.CreateOverlayComponentDefinitions(), _cancellationToken);
        var updatedExportedSkatterContainer =
            exportedSkatterContainer with { SubInstances = skatterProxyInstances };

        _world.Replace(exportedSkatterContainer, updatedExportedSkatterContainer);

        _liveViewport.SetWorld(new FlatWorldHandle(new ExportedWorld
        {
            Geometry = _world.RootInstance,
            Materials = _materials.CreateSnapshot()
        }, WorldContext));
    }

    /// <summary>
    /// Replaces only the proxies belonging to one definition. Example: if the container holds
    /// proxies for definitions 7, 7 and 9 and definition 7 reports two new proxies, the result is
    /// the proxy for 9 followed by the two new ones.
    /// </summary>
    private void OnRenderInstancesUpdated(object? sender, RenderInstancesUpdatedEventArgs e)
    {
        if (!HasOpenRenderedDocument)
        {
            // Document has been closed in the meantime, no use in initializing it.
            return;
        }

        // Updates for definitions of any other model are ignored.
        if (!Equals(e.ComponentDefinition.Model, _model))
        {
            // Incoming from initial (unattached) RenderInstanceObserver. Skip.
            return;
        }

        var sketchupDefinition = e.ComponentDefinition;
        var definitionId = sketchupDefinition.Id;

        var oldExportedSkatterContainer = _world.RootInstance.Definition.SubInstances
            .Single(SketchupExportId.IsSkatterContainer).Definition;

        var skatterProxyInstances = _geometryParser.ParseSkatteredProxies(_model,
            _world.CreateOverlayComponentDefinitions(), sketchupDefinition, _cancellationToken);
        var newSkatterProxyInstances = oldExportedSkatterContainer.SubInstances
            .Where(x => x.Definition.Id != new ExportId(definitionId))
            .Concat(skatterProxyInstances).ToArray();
        var newExportedSkatterContainer =
            oldExportedSkatterContainer with { SubInstances = newSkatterProxyInstances };

        _world.Replace(oldExportedSkatterContainer, newExportedSkatterContainer);

        _liveViewport.SetWorld(new FlatWorldHandle(new ExportedWorld
        {
            Geometry = _world.RootInstance,
            Materials = _materials.CreateSnapshot()
        }, WorldContext));
    }


    #region ISketchupObserver

    /// <summary>
    /// A tool change is used as the point to check whether the model's active view object has
    /// changed. If it has, the view observer moves from the old view to the new one and
    /// OnViewChanged runs once for it.
    /// </summary>
    public void OnActiveToolChanged(int activeToolId, string activeToolName)
    {
        // The model observer does not trigger when switching between parallel projection and
        // perspective projection so we make sure our view observer stays attached.
        var view = _model.ActiveView;

        if (Equals(view, _latestView))
        {
            return;
        }

        _latestView.RemoveObserver(this);
        _latestView = view;

        view.AddObserver(this);

        OnViewChanged(view);
    }

    /// <summary>
    /// Definitions of other models are ignored. For this model, the new definition's entities are
    /// observed from now on, the ordering flag is set, and the definition itself is recorded as an
    /// added entity hosted by the model.
    /// </summary>
    public void OnComponentAdded(IComponentDefinition definition)
    {
        if (!definition.Model!.Equals(_model))
        {
            // Attached to an existing Components UI.
            return;
        }

        definition.Entities.AddObserver(this);
        _entitiesObserversAddedAfterModelObserver = true;

        var changes = GetTransactionChanges();

        // Could also be that we now use this definition for the first time
        changes.Geometry.AddedEntities.Add(new HostedEntity(definition, _model));
    }

    /// <summary>
    /// Only a flag is recorded, since this callback carries no definition.
    /// </summary>
    public void OnComponentRemoved()
    {
        var changes = GetTransactionChanges();
        changes.HasRemovedDefinition = true;
    }

    /// <summary>
    /// The glue cache is brought up to date before recording, and the added entity is recorded
    /// together with the host it was added to.
    /// </summary>
    public void OnElementAdded(IEntities entities, IEntity entity)
    {
        if (entity is IGlueable glueable)
        {
            if (glueable.GluedTo is null)
            {
                GluedToCache.Remove(entity.Id);
            }
            else
            {
                GluedToCache[entity.Id] = glueable.GluedTo;
            }
        }

        var changes = GetTransactionChanges();
        changes.Geometry.AddedEntities.Add(new HostedEntity(entity, entities.Parent));
    }

    public void OnElementModified(IEntities entities, IEntity entity)
    {
        var changes = GetTransactionChanges();

        // Attribute dictionaries are not recorded themselves; the real-entity lookup below
        // attributes their change to the owning element or material.
        if (entity is IAttributeDictionary)
        {
            // We are not interested in a modification of an AttributeDictionary. However, if e.g. a texture, host, or material changes,
            // this observer is correctly called for the texture, host, or material with a parent being the AttributeDictionary.
        }
        else
        {
            changes.Geometry.ModifiedEntities.Add(new HostedEntity(entity, entities.Parent));
        }

        // For glueable entities both the current and any previously cached glue target are marked
        // modified, and only then is the cache updated to the current target.
        if (entity is IGlueable glueable)
        {
            AddRelevantGluedEntities(entity.Id, glueable, entities.Parent, changes.Geometry.ModifiedEntities);

            if (glueable.GluedTo is not null)
            {
                GluedToCache[entity.Id] = glueable.GluedTo;
            }
        }

        // GetRealEntity yields the entity itself for a material, null for a drawing element
        // (already recorded above), and otherwise the nearest drawing element or material
        // ancestor, so nested changes are attributed to their owner.
        var realEntity = GetRealEntity(entity);

        if (realEntity is null)
        {
            return;
        }

        if (realEntity is IMaterial material)
        {
            changes.Materials.ModifiedMaterials.Add(material);
        }
        else
        {
            changes.Geometry.ModifiedEntities.Add(new HostedEntity(realEntity, entities.Parent));
        }
    }

    /// <summary>
    /// Marks the current glue target modified, plus the cached one when it is a different object.
    /// Example: a window moved from wall A to wall B has A in the cache and B as GluedTo, so both
    /// walls are recorded with the given parent host.
    /// </summary>
    private void AddRelevantGluedEntities(EntityId id, IGlueable glueable, IEntitiesHost parent,
        List<HostedEntity> modifiedEntities)
    {
        var actualGluedToParent = glueable.GluedTo;

        if (actualGluedToParent is not null)
        {
            modifiedEntities.Add(new HostedEntity(actualGluedToParent, parent));
        }

        if (GluedToCache.TryGetValue(id, out var oldGluedToParent) && !ReferenceEquals(oldGluedToParent, actualGluedToParent))
        {
            modifiedEntities.Add(new HostedEntity(oldGluedToParent!, parent));
        }
    }

    /// <summary>
    /// Removing a glued entity marks its former target as modified unless that target was deleted
    /// too; the removal itself is always recorded by id with its parent host.
    /// </summary>
    public void OnElementRemoved(IEntities entities, EntityId entityId)
    {
        if (GluedToCache.Remove(entityId, out var gluedTo))
        {
            if (!gluedTo!.IsDeleted)
            {
                GetTransactionChanges().Geometry.ModifiedEntities.Add(new HostedEntity(gluedTo, entities.Parent));
            }
        }

        var changes = GetTransactionChanges();
        changes.Geometry.RemovedEntityIds.Add(new HostedEntityId(entityId, entities.Parent));
    }

    public void OnEraseEntities(IEntities entities)
    {
    }

    public void OnMaterialAdd(IMaterial material)
    {
        // The id is captured now because later remove callbacks may not provide a readable
        // material.
        _materialIds[material] = material.Id;

        var changes = GetTransactionChanges();
        changes.Materials.ModifiedMaterials.Add(material);
    }

    public void OnMaterialChange(IMaterial material)
    {
        var changes = GetTransactionChanges();
        changes.Materials.ModifiedMaterials.Add(material);
    }

    /// <summary>
    /// A null material means the removed one must be found by scanning the recorded materials for
    /// deleted ones; otherwise that material is looked up directly.
    /// </summary>
    public void OnMaterialRemove(IMaterial? material)
    {
        // We need this workaround to find removed material IDs, as the actual material can be null in the event handler

        if (material is null)
        {
            RemoveDeletedMaterials();
        }
        else
        {
            RemoveSpecificMaterial(material);
        }
    }

    private void RemoveDeletedMaterials()
    {
        // ToList takes a copy first because entries are removed from _materialIds inside the loop.
        // Each deleted material is dropped from the modified set so the batch never both updates
        // and removes it.
        foreach (var (renderedMaterial, renderedMaterialId) in _materialIds.Where(x => x.Key.IsDeleted).ToList())
        {
            var changes = GetTransactionChanges().Materials;
            changes.ModifiedMaterials.Remove(renderedMaterial);
            changes.RemovedMaterialIds.Add(renderedMaterialId);

            _materialIds.Remove(renderedMaterial);
        }
    }

    private void RemoveSpecificMaterial(IMaterial material)
    {
        // Materials never recorded by OnMaterialAdd produce no removal here.
        if (_materialIds.Remove(material, out var removedMaterialId))
        {
            var changes = GetTransactionChanges().Materials;
            changes.ModifiedMaterials.Remove(material);
            changes.RemovedMaterialIds.Add(removedMaterialId);
        }
    }

    public void OnMaterialUndoRedo(IMaterial material)
    {
        var changes = GetTransactionChanges();
        changes.Materials.ModifiedMaterials.Add(material);
    }

    public void OnMaterialSetCurrent(IMaterial material)
    {
    }

    public void OnCurrentLayerChanged(ILayers layers, ILayer layer)
    {
        // Not relevant
    }

    public void OnLayerAdded(ILayers layers, ILayer layer)
    {
        // Layer callbacks only set a flag; the pending batch carries no details about which layer
        // changed.
        var changes = GetTransactionChanges();
        changes.HasChangedLayers = true;
    }

    public void OnLayerChanged(ILayers layers, ILayer layer)
    {
        var changes = GetTransactionChanges();
        changes.HasChangedLayers = true;
    }

    public void OnLayerRemoved(ILayers layers)
    {
        var changes = GetTransactionChanges();
        changes.HasChangedLayers = true;
    }

    public void OnRemoveAllLayers(ILayers layers)
    {
        // Not relevant
    }

    public void OnLayerFolderChanged(ILayers layers, ILayerFolder layerFolder)
    {
        var changes = GetTransactionChanges();
        changes.HasChangedLayers = true;
    }

    public void OnLayerFolderRemoved(ILayers layers)
    {
        var changes = GetTransactionChanges();
        changes.HasChangedLayers = true;
    }

    public void OnParentFolderChanged(ILayers layers, ILayer layer)
    {
        var changes = GetTransactionChanges();
        changes.HasChangedLayers = true;
    }

    /// <summary>
    /// Rendering options include the section-cut display setting, so the section plane is rechecked
    /// while live updates are enabled.
    /// </summary>
    public void OnRenderingOptionsChanged(IRenderingOptions renderingOptions)
    {
        if (_observersAreDisabled)
        {
            return;
        }

        var state = _currentRenderingStateProvider.CurrentState;

        if (state.AreLiveUpdatesEnabled)
        {
            UpdateSectionPlane();
        }
    }

    public void OnFrameChange(IPage toScene, double percentDone)
    {
        // With scene transitions shown and a non-zero transition time, visibility and camera go
        // out on the first frame (percentDone 0) so they apply during the animation; otherwise
        // they wait for the final frame. Sun and section plane always go out on the final frame.
        // Example: a 2 second transition sends visibility at 0 and sun at 1, while no transition
        // sends both at 1.
        var hiddenInformationNeedsToBeTransferred =
            _model.Options.PageOptions.ShowTransition && toScene.TransitionTime != 0 ? percentDone == 0 : percentDone >= 1;
        var viewNeedsToBeTransferred = percentDone >= 1;

        if (_observersAreDisabled)
        {
            return;
        }

        var sketchupView = _views.Get(toScene);

        if (!IsRenderedDocument(sketchupView.Document))
        {
            // Not our model anymore. Either it has been closed or a different model is being rendered.
            return;
        }

        // Intermediate frames of a transition carry nothing to send.
        if (!hiddenInformationNeedsToBeTransferred && !viewNeedsToBeTransferred)
        {
            // Transition has not started yet
            return;
        }

        var viewportContext = ViewportContext.CreateFromView(sketchupView);
        ExportedWorld? world = null;
        Camera? camera = null;
        SunPosition? sunPosition = null;

        if (hiddenInformationNeedsToBeTransferred)
        {
            world = ApplyHiddenEntitiesAndLayers(toScene);

            if (toScene.UseCamera)
            {
                // The camera is parsed against the active view because the view is taken from the
                // scene for parsing.
                camera = _viewParser.ParseCamera(toScene.Camera, _model.ActiveView);
            }
        }

        if (viewNeedsToBeTransferred)
        {
            // The sun is reparsed only when the scene stores shadow or environment settings.
            if (toScene.UseShadowInfo || toScene.UseEnvironment)
            {
                sunPosition = _sunParser.ParseSunPosition(_model);
                _latestSunPosition = sunPosition;
            }

            UpdateSectionPlane();
        }

        // Parts not due on this frame stay null, and the section plane is not included because
        // UpdateSectionPlane has already sent it separately.
        var viewContent = new ViewContent
        {
            World = world is not null ? new FlatWorldHandle(world, WorldContext) : null,
            Camera = camera,
            SunPosition = sunPosition
        };

        _liveViewport.InitializeContext(viewportContext, viewContent);
    }

    #endregion

    private void OnCurrentRenderingStateChanged(object? sender,
        RenderingStateChangedEventArgs e)
    {
        // Nothing is sent while no open document is rendered, no model is attached, or the new
        // state is not running.
        if (!HasOpenRenderedDocument || _model is null)
        {
            return;
        }

        var currentState = e.NewState;

        if (!currentState.IsRunning)
        {
            return;
        }

        // Only transitions matter: when camera sync is switched on, the current SketchUp camera is
        // sent at once so the viewport starts from it.
        if (e.OldState.IsCameraSyncEnabled != e.NewState.IsCameraSyncEnabled)
        {
            // Camera sync state changed
            _liveViewport.SetCameraSyncState(e.NewState.IsCameraSyncEnabled);

            if (e.NewState.IsCameraSyncEnabled)
            {
                // Camera sync switched from off to on. We need to do a handover.

                var camera = _viewParser.ParseCamera(_model.ActiveView.Camera, _model.ActiveView);
                _liveViewport.SetCamera(camera);
            }
        }

        // When live updates are switched on, the section plane is refreshed because changes to it
        // were not sent while they were off.
        if (!e.OldState.AreLiveUpdatesEnabled && e.NewState.AreLiveUpdatesEnabled)
        {
            UpdateSectionPlane();
        }
    }

    /// <summary>
    /// Material ids and any pending batch from the previous model are discarded, and observers are
    /// registered before the full export so _model is set when the export reads it.
    /// </summary>
    private void SwitchToModel(SketchupDocument document, CancellationToken cancellationToken)
    {
        _materialIds.Clear();
        TransactionChanges = null;

        _currentRenderingStateProvider.CurrentState = _currentRenderingStateProvider.CurrentState with
        {
            RenderedDocument = document,
        };

        RegisterObservers(document.Model);
        ExecuteFullExport(document, cancellationToken);
    }

    private void ExecuteFullExport(SketchupDocument document, CancellationToken cancellationToken)
    {
        var sketchupModel = document.Model;

        // Geometry progress maps to 0 to 50 and materials to 50 to 100; for example 30 of 60
        // geometry items reports 25 and 2 of 4 materials reports 75. FinishExport runs in the
        // finally block even when parsing is cancelled or throws.
        using var exportProgress = _liveViewport.StartExport();

        try
        {
            var exportedModelInstance = _geometryParser.ParseCompleteGeometry(sketchupModel,
                tuple => exportProgress.ReportProgress(new ProgressInfo(tuple.Item1 * 50 / tuple.Item2, Localization.Commands.Start_Progress_Geometry_Name)),
                true, null, cancellationToken);
            var materials = _materialParser.ParseAllMaterialsAndTextures(sketchupModel,
                tuple => exportProgress.ReportProgress(new ProgressInfo(tuple.Item1 * 50 / tuple.Item2 + 50,
                    Localization.Commands.Start_Progress_Materials_Name)), cancellationToken);
            var latestSectionPlane = GetVisibleSectionPlane(sketchupModel);
            var world = new ExportedWorld { Geometry = exportedModelInstance, Materials = new WorldGraphMaterials(materials) };
            var latestCamera = _viewParser.ParseCamera(sketchupModel.ActiveView.Camera, sketchupModel.ActiveView);
            var latestSunPosition = _sunParser.ParseSunPosition(_model);
            _latestSunPosition = latestSunPosition;

            // The world tree and materials collection are overwritten, so all later diffs and
            // overrides apply on top of this export.
            _world.Set(exportedModelInstance);
            _materials.Set(materials);
            _latestSectionPlane = latestSectionPlane;

            // The viewport context comes from the selected scene when there is one, and from the
            // document otherwise.
            var sketchupPage = sketchupModel.Pages.SelectedPage;
            var viewportContext = sketchupPage is not null
                ? ViewportContext.CreateFromView(_views.Get(sketchupPage))
                : ViewportContext.CreateFromDocument(document);
            var viewContent = new ViewContent
            {
                World = new FlatWorldHandle(world, WorldContext),
                Camera = latestCamera,
                SunPosition = latestSunPosition,
                GlobalSectionPlanes = latestSectionPlane
            };

            _liveViewport.SetCameraSyncState(_currentRenderingStateProvider.CurrentState.IsCameraSyncEnabled);

            _worldGraphDebugger.DumpCurrentWorldGraph(viewContent.World, document.Name);

            _liveViewport.InitializeContext(viewportContext, viewContent, isCsOnly: true);
        }
        finally
        {
            _liveViewport.FinishExport();
        }
    }

    /// <summary>
    /// Each hidden-set is read only when the page uses that setting. If none is used, the world is
    /// left untouched and null signals there is nothing to send. Otherwise the visibility is
    /// applied to the world tree in place and a snapshot of it is returned.
    /// </summary>
    private ExportedWorld? ApplyHiddenEntitiesAndLayers(IPage page)
    {
        var hiddenLayers = page.UseHiddenLayers ? page.GetHiddenLayers() : null;
        var hiddenGeometry = page.UseHiddenGeometry ? page.GetHiddenEntities() : null;
        var hiddenObjects = page.UseHiddenObjects ? page.GetHiddenEntities() : null;
        var hiddenLayerFolders = page.UseHiddenLayers ? page.GetHiddenLayerFolders() : null;

        if (hiddenGeometry is not null || hiddenObjects is not null || hiddenLayers is not null || hiddenLayerFolders is not null)
        {
            VisibilityUpdater.SetHiddenEntitiesAndLayers(_world, hiddenGeometry, hiddenObjects, hiddenLayers, hiddenLayerFolders);

            return new ExportedWorld
            {
                Geometry = _world.RootInstance,
                Materials = _materials.CreateSnapshot()
            };
        }

        return null;
    }


    /// <summary>
    /// Creates the batch on first use, so callbacks arriving without a transaction start still have
    /// somewhere to record.
    /// </summary>
    private SketchupTransactionChanges GetTransactionChanges()
    {
        return TransactionChanges ??= new SketchupTransactionChanges
        {
        };
    }

    /// <summary>
    /// Walks up parents until reaching a drawing element, a material or null; a parent chain with
    /// neither yields null, and the change is then not attributed.
    /// </summary>
    private IEntity? GetRealEntity(IEntity entity)
    {
        if (entity is IMaterial)
        {
            return entity;
        }

        if (entity is IDrawingElement)
        {
            // In case we have a material as our definition, we are not interested in a version of this entity that
            // has a different material (e.g. when it is hidden in this transaction - the old material still remains in the
            // list of modified entities)
            return null;
        }

        do
        {
            entity = entity.Parent;
        } while (entity is not (IDrawingElement or IMaterial or null));

        return entity;
    }

    /// <summary>
    /// Order matters: the section plane is refreshed even when no change was recorded, then empty
    /// or missing batches are dropped. Otherwise the batch is bound to the current model, applied
    /// to geometry and then to materials, the resulting world is sent, and the batch is cleared.
    /// </summary>
    private void TriggerDiffUpdate()
    {
        if (_observersAreDisabled)
        {
            // This model is invalid (due to Erase operations)
            TransactionChanges = null;

            return;
        }

        if (_currentRenderingStateProvider.CurrentState.AreLiveUpdatesEnabled)
        {
            UpdateSectionPlane();
        }

        if (TransactionChanges is null)
        {
            _logger.LogDebug("Transaction not started!");

            return;
        }

        if (!TransactionChanges.HasData)
        {
            TransactionChanges = null;

            return;
        }

        TransactionChanges.Model = _model;

        // The geometry executor receives the whole batch including layer and definition flags,
        // while the material executor gets only the material part.
        _transactionExecutor.Execute(_world, TransactionChanges);
        _transactionExecutor.Execute(_materials, TransactionChanges.Materials);

        var world = new ExportedWorld { Geometry = _world.RootInstance, Materials = _materials.CreateSnapshot() };

        _liveViewport.SetWorld(new FlatWorldHandle(world, WorldContext));
        TransactionChanges = null;
    }

    private static dvec4? GetVisibleSectionPlane(IModel model)
    {
        // Null when section cuts are hidden, so turning their display off also clears the planes
        // in the viewport.
        return !model.RenderingOptions.DisplaySectionCuts ? null : SketchupSectionPlaneParser.ParseActiveSectionPlane(model);
    }

    private void UpdateSectionPlane()
    {
        var sectionPlane = GetVisibleSectionPlane(_model);
        // Null counts as a value, so a change between a plane and no plane is sent as well.
        if (sectionPlane != _latestSectionPlane)
        {
            _latestSectionPlane = sectionPlane;
            _liveViewport.SetGlobalSectionPlanes(sectionPlane);
        }
    }

    private void UpdateSunPosition()
    {
        var latestSunPosition = _sunParser.ParseSunPosition(_model);
        // The first call after construction always sends, since _latestSunPosition starts null.
        if (latestSunPosition.Equals(_latestSunPosition))
        {
            return;
        }

        _latestSunPosition = latestSunPosition;
        _liveViewport.SetSunPosition(_latestSunPosition);
    }

    private void UpdateResolution(IView view)
    {
        // The first call always sends because the stored resolution starts null.
        var newResolution = new ivec2(view.ViewportWidth, view.ViewportHeight);
        if (newResolution == _latestViewportResolution)
        {
            return;
        }

        _latestViewportResolution = newResolution;
        _liveViewport.SetViewportResolution(newResolution.x, newResolution.y);
    }

    private bool IsRenderedDocument(ICadDocument document)
    {
        var currentState = _currentRenderingStateProvider.CurrentState;
        // Documents are compared by reference with the one in the shared state.
        return ReferenceEquals(currentState.RenderedDocument, document);
    }

    /// <summary>
    /// True only while a rendered document is set and has not been closed.
    /// </summary>
    private bool HasOpenRenderedDocument =>
        _currentRenderingStateProvider.CurrentState.RenderedDocument is { IsClosed: false };


    /// <summary>
    /// Observers are attached to the model, its entities, materials, layers, rendering options,
    /// active view, shadow info and every definition's entities. The glue cache is seeded from all
    /// instances of every definition along the way.
    /// </summary>
    private void RegisterObservers(IModel model)
    {
        _model = model;
        model.AddObserver((IToolsObserver)this);
        model.AddObserver((IDefinitionsObserver)this);
        model.Entities.AddObserver(this);
        model.Materials.AddObserver(this);
        model.Layers.AddObserver(this);
        model.RenderingOptions.AddObserver(this);

        _latestView = model.ActiveView;
        _latestView.AddObserver(this);

        model.ShadowInfo.AddObserver(this);

        foreach (var definition in model.Definitions())
        {
            foreach (var instance in definition.GetInstances())
            {
                if (instance.GluedTo is not null)
                {
                    GluedToCache[instance.Id] = instance.GluedTo;
                }
            }

            definition.Entities.AddObserver(this);
        }

        // Move our observer to the end as to not conflict with the CameraSyncListener in the CAD server process
        model.AddObserver((IModelObserver)this);
        // The model observer is added last, so no definition observer has yet been added after it.
        _entitiesObserversAddedAfterModelObserver = false;
    }

    /// <summary>
    /// Removing and re-adding the model observer places it at the end again; for an invalid model
    /// (closed document) nothing is done.
    /// </summary>
    private void MoveModelObserverToTheEnd(IModel model)
    {
        if (!model.IsValid)
        {
            // Rendered document has been closed
            return;
        }

        model.RemoveObserver((IModelObserver)this);
        model.AddObserver((IModelObserver)this);
    }

    /// <summary>
    /// Undoes the constructor's event subscriptions and frame observer, then the model-level
    /// observers.
    /// </summary>
    private void UnregisterObservers()
    {
        _renderInstancesObserver.ObserverAttached -= OnRenderInstanceObserverAttached;
        _renderInstancesObserver.RenderInstancesUpdated -= OnRenderInstancesUpdated;
        _currentRenderingStateProvider.CurrentStateChanged -= OnCurrentRenderingStateChanged;

        _sketchup.RemoveObserver(_frameChangeObserverId);

        UnregisterModelObservers();
    }

    /// <summary>
    /// Mirrors RegisterObservers, and is skipped entirely when the model is no longer valid.
    /// </summary>
    private void UnregisterModelObservers()
    {
        if (!_model.IsValid)
        {
            // Rendered document has been closed
            return;
        }

        _model.RemoveObserver((IToolsObserver)this);
        _model.RemoveObserver((IDefinitionsObserver)this);
        _model.Entities.RemoveObserver(this);
        _model.Materials.RemoveObserver(this);
        _model.Layers.RemoveObserver(this);
        _model.RenderingOptions.RemoveObserver(this);

        _latestView.RemoveObserver(this);

        _model.ShadowInfo.RemoveObserver(this);

        foreach (var definition in _model.Definitions())
        {
            definition.Entities.RemoveObserver(this);
        }

        _model.RemoveObserver((IModelObserver)this);
        _entitiesObserversAddedAfterModelObserver = false;
    }

    /// <summary>
    /// Sets the disabled flag when created and clears it when disposed. The flag is a plain bool,
    /// so disposing an inner scope of two nested ones re-enables observers immediately.
    /// </summary>
    private sealed class ObserversDisabledScope : Disposable
    {
        private readonly SketchupRenderingSession _session;

        public ObserversDisabledScope(SketchupRenderingSession session)
        {
            _session = session;
            session._observersAreDisabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            _session._observersAreDisabled = false;
        }
    }
    /// <summary>
    /// Use with a using block; entity, material and layer callbacks still record while disabled,
    /// but the commit that follows drops their batch.
    /// </summary>
    public IDisposable DisableObservers()
    {
        return new ObserversDisabledScope(this);
    }
}
