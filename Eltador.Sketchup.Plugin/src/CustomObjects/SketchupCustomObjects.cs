/*
 * Coordinates custom scene objects in a SketchUp model: it places new ones, tracks which selected
 * component instance carries custom-object data, and keeps the settings panel and an edit tool in
 * step with it. Each opened model and its selection are observed. Selection changes and commit,
 * undo and redo callbacks re-read the object data from the instance's definition and raise
 * SelectedObjectChanged through the synchronized event queue. Requests from the UI run on the CAD
 * dispatcher, check the edited instance, and then either preview data (edit tool and live renderer
 * only) or save it as an undo step. The edit tool reports back through the connector interface,
 * which shares editedInstance and currentEditTool with the rest of the class.
 */
using System.IO;
using Eltador.Async;
using Eltador.Cad.CustomObjects;
using Eltador.Cad.Documents;
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.FlatWorld;
using Eltador.Cad.RenderingSync;
using Eltador.Core;
using Eltador.Sketchup.Plugin.Assets;
using Eltador.Sketchup.Plugin.CustomObjects.Tools;
using Eltador.Sketchup.Plugin.Documents;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.Threading;
using Eltador.WorldExport;
using GlmSharp;
using Microsoft.Extensions.DependencyInjection;
using Eltador.Localization;

namespace Eltador.Sketchup.Plugin.CustomObjects;

public partial class SketchupCustomObjects : ISketchupCustomObjects, IModelObserver, ISelectionObserver, ISketchupCustomObjectToolConnector
{
    public event EventHandler<AsyncEventArgs>? OpenCustomObjectsDialogRequested;

    public event EventHandler<SelectedObjectChangedEventArgs>? SelectedObjectChanged;

    public event EventHandler<SaveNativeObjectAsExternalDocumentRequestEventArgs>? SaveNativeObjectAsExternalDocumentRequested;

    private readonly ISketchupDocuments documents;
    private readonly CurrentRenderingStateProvider currentRenderingStateProvider;
    private readonly ICadDispatcher dispatcher;
    private readonly CustomObjectSerializer customObjectSerializer;
    private readonly ILogger logger;
    private readonly Func<PlaceCustomObjectTool> placeCustomToolFactory;
    private readonly ISketchup sketchup;
    private readonly Func<EditCustomObjectTool> editCustomToolFactory;
    private readonly IModifiableWorldTree world;
    private readonly IModifiableMaterialsCollection materials;
    private readonly SerializedExternalDocumentAttributesSerializer externalDocumentAttributesSerializer;
    private readonly AssetAttributeSerializer assetAttributeSerializer;
    private readonly ISynchronizedEventQueue eventQueue;
    private readonly IExternalDocumentFileWatchers externalDocumentFileWatchers;

    /// <summary>
    /// The single selected instance whose definition holds readable custom-object data.
    /// UpdateSelection sets it; deselection and deletion clear it. The connector methods
    /// dereference it without a null check.
    /// </summary>
    private IComponentInstance? editedInstance;
    /// <summary>
    /// At most one edit tool is tracked. It is created through the factory when needed and cleared
    /// only in UpdateAfterToolDeactivation, when the deactivated tool is this same one.
    /// </summary>
    private EditCustomObjectTool? currentEditTool;

    public SketchupCustomObjects(
        ISketchupDocuments documents,
        CurrentRenderingStateProvider currentRenderingStateProvider,
        ICadDispatcher dispatcher,
        CustomObjectSerializer customObjectSerializer,
        ILogger logger,
        Func<PlaceCustomObjectTool> placeCustomToolFactory,
        ISketchup sketchup,
        Func<EditCustomObjectTool> editCustomToolFactory,
        IModifiableWorldTree world,
        IModifiableMaterialsCollection materials,
        SerializedExternalDocumentAttributesSerializer externalDocumentAttributesSerializer,
        AssetAttributeSerializer assetAttributeSerializer,
        ISynchronizedEventQueue eventQueue,
        IExternalDocumentFileWatchers externalDocumentFileWatchers)
    {
        this.documents = documents;
        this.currentRenderingStateProvider = currentRenderingStateProvider;
        this.dispatcher = dispatcher;
        this.customObjectSerializer = customObjectSerializer;
        this.logger = logger;
        this.placeCustomToolFactory = placeCustomToolFactory;
        this.sketchup = sketchup;
        this.editCustomToolFactory = editCustomToolFactory;
        this.world = world;
        this.materials = materials;
        this.externalDocumentAttributesSerializer = externalDocumentAttributesSerializer;
        this.assetAttributeSerializer = assetAttributeSerializer;
        this.eventQueue = eventQueue;
        this.externalDocumentFileWatchers = externalDocumentFileWatchers;

        // Observers are attached from DocumentOpening, so only models opened after construction
        // get model and selection callbacks from this class.
        documents.DocumentOpening += OnDocumentOpening;
    }

    public async Task RequestOpenCustomObjectsDialogAsync()
    {
        await OpenCustomObjectsDialogRequested.InvokeAsync(this, new AsyncEventArgs());
    }

    public bool IsExternalDocument(IComponentDefinition definition)
    {
        // A definition counts as external when either attribute set can be read from it; a
        // definition with neither is native.
        return externalDocumentAttributesSerializer.ReadFrom(definition) is not null || assetAttributeSerializer.ReadFrom(definition) is not null;
    }

    public async Task RequestSaveNativeObjectAsExternalDocumentAsync(IComponentDefinition definition)
    {
        // The id travels as the decimal string of the definition's entity id.
        // SaveNativeObjectAsExternalDocumentAsync parses it back with int.Parse, so both sides
        // must keep this format.
        var eventArgs = new SaveNativeObjectAsExternalDocumentRequestEventArgs
        {
            Document = documents.ActiveDocument,
            NativeObjectId = definition.Id.Value.ToString(),
            NameHint = definition.Name
        };
        await SaveNativeObjectAsExternalDocumentRequested.InvokeAsync(this, eventArgs);
    }

    private void OnDocumentOpening(object? sender, DocumentOpenedEventArgs e)
    {
        // The cast assumes every opened document is a SketchupDocument; any other type throws
        // InvalidCastException here.
        var doc = (SketchupDocument)e.Document;
        var model = doc.Model;

        // Both observers are needed: the model observer drives Update on commit, undo and redo,
        // and the selection observer drives UpdateSelection on every selection change.
        model.AddObserver(this);
        model.Selection.AddObserver(this);
    }

    public async Task PlaceNewObjectAsync(CustomObject data)
    {
        if (OperatingSystem.IsMacOS())
        {
            MacOsApplication.Activate();
        }

        await dispatcher.InvokeAsync(() =>
        {
            var model = sketchup.ActiveModel;
            // External documents become a definition right away. Lights and sounds are handed to
            // an interactive placement tool pushed onto the tool stack. Any other type throws
            // inside the dispatched call, so the awaited task faults.
            switch (data)
            {
                case ExternalDocument externalDocument:
                    Place(externalDocument);
                    break;
                case Light or Sound:
                    var tool = placeCustomToolFactory();
                    tool.Initialize(data);
                    model.PushTool(tool);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(data), data, null);
            }
        }, DispatchSource.User);
    }

    private void Place(ExternalDocument externalDocument)
    {
        var filepath = externalDocument.Filepath;

        var model = sketchup.ActiveModel;
        // Creating the definition and writing its data share one RunOperation, so they undo as one
        // step. The definition is named after the file without its extension, so
        // "C:\lib\chair.skp" gives "chair". Placement follows outside that operation.
        var definition = model.RunOperation(Eltador.Localization.SketchUp.Objects_ExternalDocument_LoadUndoStep_Name, () =>
        {
            var definition = model.CreateDefinition(Path.GetFileNameWithoutExtension(filepath));
            customObjectSerializer.Write(definition, externalDocument);
            return definition;
        });

        model.PlaceComponent(definition, placeImmediately: true);
    }

    public async Task SetPreviewOfSelectedObjectAsync(CustomObject data)
    {
        // A preview writes nothing to the model, so it creates no undo step and triggers no commit
        // callback. Only the edit tool and the live renderer see the new data.
        await dispatcher.InvokeAndFlushAsync(eventQueue, () =>
        {
            logger.LogInformation("Set Preview from UI");
            var (instance, oldData) = GetVerifiedEditContext();
            // CanOverwrite rejects data whose type cannot replace the stored object, such as Sound
            // data for a selected light.
            if (!CanOverwrite(oldData, data))
            {
                throw new ArgumentException("Type of object incompatible with selected object.");
            }

            if (currentEditTool is not null)
            {
                currentEditTool.Initialize(instance, data);
                // The view is redrawn so the tool's on-screen display reflects the previewed data.
                sketchup.ActiveModel.ActiveView.Invalidate();
            }

            // A null transformation changes only the definition's content in the exported world
            // and leaves the instance placement as it is.
            SendToRenderer(instance, data, transformation: null);
        }, DispatchSource.User);
    }

    public async Task WriteSelectedObjectAsync(CustomObject data)
    {
        await dispatcher.InvokeAndFlushAsync(eventQueue, () =>
        {
            logger.LogInformation("Save from UI");
            var (instance, oldData) = GetVerifiedEditContext();
            if (!CanOverwrite(oldData, data))
            {
                throw new ArgumentException("Type of object incompatible with selected object.");
            }

            // Save writes inside RunOperation. The commit that follows calls Update, which
            // re-reads the stored data and raises SelectedObjectChanged again.
            Save(instance, data, transformation: null);
        }, DispatchSource.User);
    }

    public async Task EnterEditToolAsync()
    {
        await dispatcher.InvokeAndFlushAsync(eventQueue, () =>
        {
            // The checks run in a fixed order: a valid edited instance first, then no tool already
            // active, then a type that supports the tool. Each failure throws
            // InvalidOperationException into the awaited task.
            var (instance, data) = GetVerifiedEditContext();
            if (currentEditTool is not null)
            {
                throw new InvalidOperationException("Edit tool is already active.");
            }

            if (!HasEditTool(data))
            {
                throw new InvalidOperationException("Edit tool is not supported for selected instance.");
            }

            currentEditTool ??= editCustomToolFactory();
            currentEditTool.Initialize(instance, data);

            // CanActivateEditTool is sent as false because the tool is now running.
            instance.Model.SelectTool(currentEditTool);

            var eventArgs = new SelectedObjectChangedEventArgs
            {
                CustomObjectData = data,
                CanActivateEditTool = false
            };
            eventQueue.Invoke(SelectedObjectChanged, this, eventArgs);
        }, DispatchSource.User);
    }

    public async Task SaveNativeObjectAsExternalDocumentAsync(ICadDocument document, string nativeObjectId, string filepath)
    {
        await dispatcher.InvokeAndFlushAsync(eventQueue, () =>
        {
            var sketchupDocument = (SketchupDocument)document;
            sketchupDocument.VerifyAccess();

            var model = sketchupDocument.Model;
            // nativeObjectId must parse as an int, otherwise FormatException is thrown. It must
            // also match exactly one entity, because Single throws on zero or several matches.
            var entity = model.FindEntityById([new EntityId(int.Parse(nativeObjectId))]).Single();
            if (entity is not IComponentDefinition definition)
            {
                throw new ArgumentException("Not a valid component definition.", nameof(nativeObjectId));
            }

            // The file is written before the geometry is replaced, so the saved file keeps the
            // full contents.
            definition.SaveAs(filepath);

            // Bounds are captured before the entities are cleared, because clearing would change
            // them.
            var boundingBox = definition.Bounds;
            model.RunOperation(Eltador.Localization.SketchUp.Commands_ExternalDocument_UndoStep_Name, () =>
            {
                // The definition's contents are replaced by the edges of its former bounding box.
                // This and the attribute write form one undo step.
                definition.Entities.ClearAndAddFaces([], []);
                definition.Entities.AddBoundingBoxEdges(boundingBox.Item1, boundingBox.Item2);

                externalDocumentAttributesSerializer.WriteTo(definition, filepath);
            });

            // The file watcher is registered after the operation and is not part of the undo step.
            externalDocumentFileWatchers.AddFileWatcher(definition);
        }, DispatchSource.User);
    }

    public void OnActivePathChanged(IModel model)
    {
        // Only an open path whose innermost element is a component instance is considered.
        var currentInstance = model.GetActivePath().LastOrDefault() as IComponentInstance;
        if (currentInstance is not null)
        {
            var data = customObjectSerializer.Read(currentInstance.Definition);

            // Opening a light or sound for editing is turned into leaving the component, selecting
            // it and switching to the edit tool. HasEditTool returns false for null data, so plain
            // components stay open.
            if (HasEditTool(data))
            {
                model.CloseActive();
                model.Selection.Set(currentInstance);

                currentEditTool ??= editCustomToolFactory();
                currentEditTool.Initialize(currentInstance, data);

                model.SelectTool(currentEditTool);

                var eventArgs = new SelectedObjectChangedEventArgs
                {
                    CustomObjectData = data,
                    CanActivateEditTool = false
                };
                eventQueue.Invoke(SelectedObjectChanged, this, eventArgs);
            }
        }
    }

    /// <summary>
    /// Only commit, undo and redo need to resynchronise; the other transaction and save callbacks
    /// do nothing.
    /// </summary>
    public void OnPreSaveModel(IModel model)
    {

    }

    public void OnPostSaveModel(IModel model)
    {

    }

    public void OnTransactionAbort(IModel model)
    {

    }

    public void OnTransactionCommit(IModel model)
    {
        Update();
    }

    /// <summary>
    /// With an edited instance, this either clears everything when the instance was deleted or
    /// re-reads its data, because undo or redo may have changed the stored attributes. Without one,
    /// it re-evaluates the current selection, so a commit can bring a newly selected object into
    /// the panel.
    /// </summary>
    private void Update()
    {
        if (editedInstance is not null)
        {
            if (editedInstance.IsDeleted)
            {
                editedInstance = null;
                currentEditTool?.Initialize(null, null);

                eventQueue.Invoke(SelectedObjectChanged, this, new SelectedObjectChangedEventArgs());
            }
            else
            {
                // The data can be null if an undo removed the attributes. HasEditTool(null) is
                // false, so the panel then gets null data.
                var data = customObjectSerializer.Read(editedInstance.Definition);
                currentEditTool?.Initialize(editedInstance, data);

                var eventArgs = new SelectedObjectChangedEventArgs
                {
                    CustomObjectData = data,
                    CanActivateEditTool = currentEditTool is null && HasEditTool(data)
                };
                eventQueue.Invoke(SelectedObjectChanged, this, eventArgs);
            }
        }
        else
        {
            UpdateSelection(sketchup.ActiveModel.Selection);
        }
    }

    public void OnTransactionEmpty(IModel model)
    {

    }

    public void OnTransactionRedo(IModel model)
    {
        Update();
    }

    public void OnTransactionStart(IModel model)
    {

    }

    public void OnTransactionUndo(IModel model)
    {
        Update();
    }

    public void OnSelectionAdded(ISelection selection, IEntity entity)
    {
        UpdateSelection(selection);
    }

    public void OnSelectionBulkChange(ISelection selection)
    {
        UpdateSelection(selection);
    }

    public void OnSelectionCleared(ISelection selection)
    {
        UpdateSelection(selection);
    }

    public void OnSelectionRemoved(ISelection selection, IEntity entity)
    {
        UpdateSelection(selection);
    }

    /// <summary>
    /// Exactly one selected entity must be a component instance with readable data. Selecting a
    /// light together with a face gives two entities and is treated as a deselection.
    /// </summary>
    private void UpdateSelection(ISelection selection)
    {
        var entities = selection.ToArray();
        if (entities.Length == 1 && entities[0] is IComponentInstance instance)
        {
            var data = customObjectSerializer.Read(instance.Definition);
            if (data is not null)
            {
                editedInstance = instance;
                currentEditTool?.Initialize(instance, data);

                var eventArgs = new SelectedObjectChangedEventArgs
                {
                    CustomObjectData = data,
                    CanActivateEditTool = currentEditTool is null && HasEditTool(data!)
                };
                eventQueue.Invoke(SelectedObjectChanged, this, eventArgs);
                return;
            }
        }

        // The clearing event is raised only when something was being edited, so repeated empty
        // selections raise no events.
        if (editedInstance is not null)
        {
            editedInstance = null;
            currentEditTool?.Initialize(null, null);

            eventQueue.Invoke(SelectedObjectChanged, this, new SelectedObjectChangedEventArgs());
        }
    }

    /// <summary>
    /// The data is read fresh from the definition on every call rather than cached, so it reflects
    /// the latest undo or redo.
    /// </summary>
    private (IComponentInstance, CustomObject) GetVerifiedEditContext()
    {
        if (editedInstance is null)
        {
            throw new InvalidOperationException("No instance selected for editing.");
        }

        if (editedInstance.IsDeleted)
        {
            throw new InvalidOperationException("Edited instance was deleted.");
        }

        var data = customObjectSerializer.Read(editedInstance.Definition);
        if (data is null)
        {
            throw new InvalidOperationException("Edited instance isn't a custom object.");
        }

        return (editedInstance, data);
    }

    /// <summary>
    /// Only Light and Sound, including their subclasses, support the edit tool. ExternalDocument
    /// and null return false.
    /// </summary>
    private bool HasEditTool(CustomObject customObject)
    {
        switch (customObject)
        {
            case Light:
                return true;
            case Sound:
                return true;
        }

        return false;
    }

    /// <summary>
    /// An exact runtime type match is allowed, and so is switching between SpotLight and IesLight
    /// in either direction. SpotLight to IesLight gives true; SpotLight to Sound gives false.
    /// </summary>
    private static bool CanOverwrite(CustomObject oldData, CustomObject newData)
    {
        if (oldData.GetType() == newData.GetType())
        {
            return true;
        }

        var oldIsLight = oldData is SpotLight or IesLight;
        if (oldIsLight)
        {
            var newIsLight = newData is SpotLight or IesLight;
            if (newIsLight)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The transformation and the data are written as one undo step. UI saves pass null and keep
    /// the placement; the edit tool passes its transformation.
    /// </summary>
    private void Save(IComponentInstance instance, CustomObject data, dmat4? transformation)
    {
        instance.Model.RunOperation(GetEditTransactionName(data), () =>
        {
            if (transformation.HasValue)
            {
                instance.Transformation = transformation.Value;
            }

            customObjectSerializer.Write(instance.Definition, data);
        });
    }

    /// <summary>
    /// Types without a name throw before any operation starts, so nothing is written.
    /// </summary>
    private static string GetEditTransactionName(CustomObject data)
    {
        return data switch
        {
            Light => Eltador.Localization.SketchUp.LightEdit_UndoStep_Name,
            Sound => Eltador.Localization.SketchUp.Objects_Sound_EditUndoStep_Name,
            ExternalDocument => Eltador.Localization.SketchUp.Objects_ExternalDocument_EditUndoStep_Name,
            _ => throw new ArgumentOutOfRangeException(nameof(data), data, null)
        };
    }

    /// <summary>
    /// Returns without effect when there is no live viewport or when the instance's model is not
    /// the document being rendered.
    /// </summary>
    private void SendToRenderer(IComponentInstance instance, CustomObject data, dmat4? transformation)
    {
        var activeRenderingState = currentRenderingStateProvider.CurrentState;
        var liveViewport = activeRenderingState.LiveViewport;
        if (liveViewport is null)
        {
            return;
        }

        var activeModel = instance.Model;
        if (documents.GetDocument(activeModel) != activeRenderingState.RenderedDocument)
        {
            return;
        }

        var content = customObjectSerializer.ToContent(data, instance.PersistentId);

        var idSource = instance.Definition.Id;
        var exportId = new ExportId(idSource);
        var definition = world.GetDefinition(exportId);
        // The records are copied with `with`, and the old value is passed to Replace together with
        // the new one.
        var changedDefinition = definition with
        {
            Content = content
        };
        world.Replace(definition, changedDefinition);

        if (transformation is not null)
        {
            // The given transformation is premultiplied by the inverse of the model's edit
            // transform before it replaces the instance's transformation.
            var currentTransform = activeModel.EditTransform.Inverse;
            var instanceData = world.GetInstance(new ExportId(instance.Id));
            var changedInstanceData = instanceData with
            {
                Transformation = currentTransform * transformation.Value
            };
            world.Replace(instanceData, changedInstanceData);
        }

        // The whole world is pushed as a new snapshot, together with a fresh materials snapshot
        // and the session's world context, through the event-queue wrapper.
        var synchronizedLiveViewport = new SynchronizedLiveViewport(liveViewport, eventQueue);
        synchronizedLiveViewport.SetWorld(new FlatWorldHandle(new ExportedWorld
        {
            Geometry = world.RootInstance,
            Materials = materials.CreateSnapshot()
        }, activeRenderingState.Session.WorldContext));
    }

    /// <summary>
    /// Called by the edit tool during interaction. The panel receives the live data with the button
    /// disabled, and the renderer gets the data and the transformation. editedInstance is assumed
    /// to be set.
    /// </summary>
    void ISketchupCustomObjectToolConnector.SetPreviewData(CustomObject data, dmat4 transformation)
    {
        logger.LogInformation("Set Preview Data");
        var eventArgs = new SelectedObjectChangedEventArgs
        {
            CustomObjectData = data,
            CanActivateEditTool = false
        };
        eventQueue.Invoke(SelectedObjectChanged, this, eventArgs);

        SendToRenderer(editedInstance!, data, transformation);
    }

    /// <summary>
    /// The data and the transformation go into one undo step. The commit that follows calls Update,
    /// which refreshes the panel.
    /// </summary>
    void ISketchupCustomObjectToolConnector.SaveData(CustomObject data, dmat4 transformation)
    {
        logger.LogInformation("Save Data");
        Save(editedInstance!, data, transformation);
    }

    void ISketchupCustomObjectToolConnector.UpdateAfterToolDeactivation(EditCustomObjectTool tool)
    {
        logger.LogInformation("Update After Tool Deactivation");
        // A deactivation from a tool other than the current one is ignored, so an old tool cannot
        // clear a newer one.
        if (currentEditTool != tool)
        {
            return;
        }

        // Clearing first means CanActivateEditTool below reduces to HasEditTool(data).
        currentEditTool = null;
        if (editedInstance is null)
        {
            eventQueue.Invoke(SelectedObjectChanged, this, new SelectedObjectChangedEventArgs());
            return;
        }

        var data = customObjectSerializer.Read(editedInstance.Definition);
        var eventArgs = new SelectedObjectChangedEventArgs
        {
            CustomObjectData = data,
            CanActivateEditTool = currentEditTool is null && HasEditTool(data!),
        };
        eventQueue.Invoke(SelectedObjectChanged, this, eventArgs);
    }

    void ISketchupCustomObjectToolConnector.RestoreSelectedInstance()
    {
        logger.LogInformation("Restore Selected Instance");
        if (editedInstance is null)
        {
            return;
        }

        // Reading the stored data and pushing it with the instance's saved transformation replaces
        // any unsaved preview in the tool and the renderer.
        var data = customObjectSerializer.Read(editedInstance.Definition)!;

        currentEditTool?.Initialize(editedInstance, data);

        var eventArgs = new SelectedObjectChangedEventArgs
        {
            CustomObjectData = data,
            CanActivateEditTool = currentEditTool is null && HasEditTool(data!),
        };
        eventQueue.Invoke(SelectedObjectChanged, this, eventArgs);

        SendToRenderer(editedInstance, data, editedInstance.Transformation);
    }

    void ISketchupCustomObjectToolConnector.EnterTool(IComponentInstance instance)
    {
        var model = instance.Model;
        // A tool is created and activated only when none is running; otherwise the instance is
        // simply selected.
        if (currentEditTool is null)
        {
            currentEditTool = editCustomToolFactory();

            var data = customObjectSerializer.Read(instance.Definition);
            currentEditTool.Initialize(instance, data);

            model.SelectTool(currentEditTool);
        }

        model.Selection.Set(instance);
    }
}
