/*
 * The host's events, implemented by the plug-in and called from the host's observer callbacks.
 */
namespace Eltador.Sketchup.SketchupApi.Sketchup;

/// <summary>
/// Registered with ISketchup.AddObserver. The new and open callbacks receive a nullable model,
/// while activation receives a non-null one.
/// </summary>
public interface IAppObserver
{
    void OnActivateModel(IModel model);
    void OnNewModel(IModel? model);
    void OnOpenModel(IModel? model);
    void OnQuit();
}

/// <summary>
/// Registered with IModel.AddObserver. Its transaction callbacks report undo operations starting,
/// committing, aborting, being undone or redone, or ending empty.
/// </summary>
public interface IModelObserver
{
    void OnActivePathChanged(IModel model);
    void OnPreSaveModel(IModel model);
    void OnPostSaveModel(IModel model);
    void OnTransactionAbort(IModel model);
    void OnTransactionCommit(IModel model);
    void OnTransactionEmpty(IModel model);
    void OnTransactionRedo(IModel model);
    void OnTransactionStart(IModel model);
    void OnTransactionUndo(IModel model);
}

public interface IDefinitionsObserver
{
    void OnComponentAdded(IComponentDefinition definition);
    /// <summary>
    /// Removal carries no definition, unlike OnComponentAdded.
    /// </summary>
    void OnComponentRemoved();
}

public interface IEntitiesObserver
{
    void OnElementAdded(IEntities entities, IEntity entity);
    void OnElementModified(IEntities entities, IEntity entity);
    /// <summary>
    /// A removed element arrives only as its EntityId, not as an IEntity.
    /// </summary>
    void OnElementRemoved(IEntities entities, EntityId entityId);
    void OnEraseEntities(IEntities entities);
}

public interface IEntityObserver
{
    void OnChangeEntity(IEntity entity);
    void OnEraseEntity(IEntity entity);
}

/// <summary>
/// Added with ISelection.AddObserver, which has no matching removal in this interface.
/// </summary>
public interface ISelectionObserver
{
    void OnSelectionAdded(ISelection selection, IEntity entity);
    void OnSelectionBulkChange(ISelection selection);
    void OnSelectionCleared(ISelection selection);
    void OnSelectionRemoved(ISelection selection, IEntity entity);
}

public interface IPagesObserver
{
    void OnContentsModified(IPages pages);
    void OnElementAdded(IPages pages, IPage page);
    void OnElementRemoved(IPages pages, IPage page);
}

public interface IMaterialsObserver
{
    void OnMaterialAdd(IMaterial material);
    void OnMaterialChange(IMaterial material);
    void OnMaterialRemove(IMaterial material);
    void OnMaterialUndoRedo(IMaterial material);
    void OnMaterialSetCurrent(IMaterial material);
}

/// <summary>
/// The removal callbacks carry only the layers collection, not the layer or folder that was
/// removed.
/// </summary>
public interface ILayersObserver
{
    void OnCurrentLayerChanged(ILayers layers, ILayer layer);
    void OnLayerAdded(ILayers layers, ILayer layer);
    void OnLayerChanged(ILayers layers, ILayer layer);
    void OnLayerRemoved(ILayers layers);
    void OnRemoveAllLayers(ILayers layers);
    void OnLayerFolderChanged(ILayers layers, ILayerFolder folder);
    void OnLayerFolderRemoved(ILayers layers);
    void OnParentFolderChanged(ILayers layers, ILayer layer);
}

/// <summary>
/// The change type names the field that changed: SunDirection, Lat, Lon, City, TZOffset or DST.
/// </summary>
public interface IShadowInfoObserver
{
    void OnShadowInfoChanged(IShadowInfo shadowInfo, ShadowInfoChangeType type);
}

public interface IRenderingOptionsObserver
{
    void OnRenderingOptionsChanged(IRenderingOptions renderingOptions);
}

public interface IViewObserver
{
    void OnViewChanged(IView view);
}

public interface IToolsObserver
{
    /// <summary>
    /// Tools are reported by the host's int id and name, not as ITool.
    /// </summary>
    void OnActiveToolChanged(int activeToolId, string activeToolName);
}

/// <summary>
/// percentDone reports how far the transition towards toPage has come. The observer is removed by
/// the id its registration returned.
/// </summary>
public interface IFrameChangeObserver
{
    void OnFrameChange(IPage toPage, double percentDone);
}

/// <summary>
/// OnRenderInstancesUpdated names the model by its EntityId and carries a plug-in name and a
/// definition.
/// </summary>
public interface ICommonObserver
{
    void OnObserverAttached();
    void OnRenderInstancesUpdated(EntityId modelId, string pluginName, IComponentDefinition definition);
}
