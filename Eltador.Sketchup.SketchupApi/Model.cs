/*
 * A model open in the host (or read from a file) and its collections and settings.
 */
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.Sketchup;

/// <summary>
/// Anything that owns an entity collection, such as models and component definitions.
/// </summary>
public interface IEntitiesHost
{
    IEntities Entities { get; }
}

/// <summary>
/// An open model with its collections, settings, observers, tools, undo operations and lookups. It
/// is IDisposable, so whoever owns a model must dispose it.
/// </summary>
public interface IModel : IEntitiesHost, IDisposable
{
    long UniqueId { get; }
    IAttributeDictionary AttributeDictionary(string name, bool create = false);
    IAttributeDictionaries AttributeDictionaries { get; }
    Tuple<dvec3, dvec3> Bounds { get; }
    /// <summary>
    /// Redeclared with new so that IModel.Entities and IEntitiesHost.Entities are one member to
    /// callers.
    /// </summary>
    new IEntities Entities { get; }
    ILayers Layers { get; }
    IPages Pages { get; }
    dmat4 EditTransform { get; }
    ISelection Selection { get; }
    string Title { get; }
    string Path { get; }
    IEntity[] GetActivePath();
    IMaterials Materials { get; }
    bool IsGeoreferenced { get; }
    /// <summary>
    /// Nullable, so callers must handle a model that has no shadow info.
    /// </summary>
    IShadowInfo? ShadowInfo { get; }
    IEnvironments Environments { get; }
    IRenderingOptions RenderingOptions { get; }
    IOptionsManager Options { get; }
    bool IsValid { get; }
    void AddObserver(IModelObserver observer);
    void RemoveObserver(IModelObserver observer);
    void AddObserver(IDefinitionsObserver observer);
    void RemoveObserver(IDefinitionsObserver observer);
    void AddObserver(IToolsObserver observer);
    void RemoveObserver(IToolsObserver observer);
    /// <summary>
    /// SelectTool replaces the active tool. PushTool stacks a tool above the current one, and
    /// PopTool removes it again.
    /// </summary>
    void SelectTool(ITool tool);
    bool PushTool(ITool tool);
    void PopTool();
    IComponentDefinition[] Definitions();
    IComponentDefinition GetDefinitionOfEntity(IEntity entity);
    /// <summary>
    /// The active section plane as four components, or null when none is active.
    /// </summary>
    dvec4? ActiveSectionPlane();
    /// <summary>
    /// Forms a pair with ApplyAllSectionPlanes. The dictionary maps each entity collection to its
    /// section plane and can be passed back to set them again.
    /// </summary>
    Dictionary<IEntities, IEntity> GetAllSectionPlanes();
    void ApplyAllSectionPlanes(Dictionary<IEntities, IEntity> sectionPlanes);
    /// <summary>
    /// The parameterless overload gives the transforms for all definitions at once. The other gives
    /// them for one definition.
    /// </summary>
    Dictionary<IComponentDefinition, dmat4[]> GetSkatteredInstances();
    dmat4[] GetSkatteredInstances(IComponentDefinition definition);
    IComponentDefinition CreateDefinition(string name);
    IComponentInstance CreateInstance(IComponentDefinition definition, dmat4 transformation);
    void PlaceComponent(IComponentDefinition definition, bool placeImmediately);
    /// <summary>
    /// Each Start must be closed by one Commit or Abort. ModelExtensions.Run does this around a
    /// delegate.
    /// </summary>
    bool StartOperation(string name, bool transparent);
    bool AbortOperation();
    bool CommitOperation();
    bool CloseActive();
    /// <summary>
    /// Takes any number of ids in one call and returns an array of entities.
    /// </summary>
    IEntity[] FindEntityById(params EntityId[] entityIds);
    /// <summary>
    /// Casts a ray from point along direction. The result is null when the ray hits nothing.
    /// </summary>
    dvec3? RayTest(dvec3 point, dvec3 direction);
    IView ActiveView { get; }
}

/// <summary>
/// First is null when nothing is selected, and the entries of ToArray are nullable. Set makes the
/// selection the given entity.
/// </summary>
public interface ISelection
{
    IDrawingElement? First { get; }
    bool IsSingleObject { get; }
    IEntity?[] ToArray();
    void Set(IEntity entity);
    void AddObserver(ISelectionObserver observer);
}

/// <summary>
/// Parent gives the model, and PagesExtensions uses it to reach the page options.
/// </summary>
public interface IPages
{
    IModel Parent { get; }
    IPage[] ToArray();
    void AddObserver(IPagesObserver observer);
    void RemoveObserver(IPagesObserver observer);
    IPage AddPage(string name);
    bool ErasePage(IPage page);
    IPage SelectedPage { get; set; }
}

/// <summary>
/// Each Use flag tells whether applying the page restores that part of its saved state, for example
/// UseCamera for Camera.
/// </summary>
public interface IPage : IEntity
{
    string Name { get; set; }
    bool UseAxes { get; set; }
    bool UseCamera { get; set; }
    ICamera Camera { get; }
    bool UseHiddenGeometry { get; set; }
    bool UseHiddenObjects { get; set; }
    IEntity[] GetHiddenEntities();
    bool UseHiddenLayers { get; set; }
    ILayer[] GetHiddenLayers();
    ILayerFolder[] GetHiddenLayerFolders();
    bool UseRenderingOptions { get; set; }
    IRenderingOptions RenderingOptions { get; }
    bool UseShadowInfo { get; set; }
    IShadowInfo ShadowInfo { get; }
    bool UseEnvironment { get; set; }
    IEnvironment Environment { get; set; }
    bool UseSectionPlanes { get; set; }
    bool UseStyle { get; set; }
    /// <summary>
    /// SelectPageInstantly sets this to zero for the selection and puts it back afterwards.
    /// </summary>
    double TransitionTime { get; set; }
    void Apply();
}

/// <summary>
/// Latitude, Longitude, NorthAngle, SunDirection and TimeZoneOffset are read-only here. ShadowTime
/// and DisplayShadows can be set.
/// </summary>
public interface IShadowInfo : IEntity
{
    /// <summary>The keys the host computes and refuses to set.</summary>
    static readonly string[] ReadOnlyProperties = ["SunDirection", "SunRise", "SunSet", "SunRise_time_t", "SunSet_time_t"];
    double Latitude { get; }
    double Longitude { get; }
    double NorthAngle { get; }
    dvec3 SunDirection { get; }
    DateTime ShadowTime { get; set; }
    double TimeZoneOffset { get; }
    bool DisplayShadows { get; set; }
    void AddObserver(IShadowInfoObserver observer);
    void RemoveObserver(IShadowInfoObserver observer);
}

public interface IEnvironment : IEntity
{
    bool LinkedSun { get; set; }
    dvec3 LinkedSunPosition { get; set; }
    double Rotation { get; set; }
}

public interface IEnvironments : IEntity
{
    IEnvironment Current { get; set; }
}

public interface IRenderingOptions : IEntity
{
    bool DisplaySectionCuts { get; }
    void AddObserver(IRenderingOptionsObserver observer);
    void RemoveObserver(IRenderingOptionsObserver observer);
}

/// <summary>
/// Only page options are exposed, and of these only ShowTransition, which PagesExtensions turns off
/// around a selection.
/// </summary>
public interface IOptionsManager
{
    IPageOptionsProvider PageOptions { get; }
}

public interface IPageOptionsProvider
{
    bool ShowTransition { get; set; }
}
