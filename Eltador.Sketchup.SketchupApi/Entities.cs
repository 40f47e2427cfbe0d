/*
 * The entities of a model: geometry, components, groups, images, layers, attribute dictionaries.
 */
using GlmSharp;
using Eltador.Sketchup.SketchupApi.Geom;

namespace Eltador.Sketchup.SketchupApi.Sketchup;

/// <summary>
/// Base of all model objects here: their ids, owning model, parent, attribute dictionaries and
/// observers.
/// </summary>
public interface IEntity
{
    EntityId Id { get; }
    string PersistentId { get; }
    IModel Model { get; }
    bool IsDeleted { get; }
    IAttributeDictionaries AttributeDictionaries { get; }
    /// <summary>
    /// With create set, the dictionary is asked to be made when the entity has none of that name.
    /// </summary>
    IAttributeDictionary AttributeDictionary(string name, bool create = false);
    IEntity Parent { get; }
    void AddObserver(IEntityObserver observer);
    void RemoveObserver(IEntityObserver observer);
}

/// <summary>
/// Entities that take part in the model's geometry: visibility, layer, optional material, a
/// bounding box as a pair of corners, and the entity collection that holds them.
/// </summary>
public interface IDrawingElement : IEntity
{
    bool IsVisible { get; }
    bool IsTopLevel { get; }
    ILayer Layer { get; }
    IMaterial? Material { get; }
    Tuple<dvec3, dvec3> Bounds { get; }
    IEntities Host { get; }
}

/// <summary>
/// Implemented by component instances and groups, which can be glued to another drawing element.
/// </summary>
public interface IGlueable
{
    IDrawingElement GluedTo { get; }
}

public interface IEdge : IDrawingElement
{
    /// <summary>
    /// Entries may be null, as the element type shows, unlike the face array of
    /// IFace.AdjacentFaces.
    /// </summary>
    IFace?[] AdjacentFaces();
}

public interface IFace : IDrawingElement
{
    IMaterial BackMaterial { get; }
    IPolygonMesh Mesh(PolygonMeshFlags flags);
    IFace[] AdjacentFaces();
    dvec3 Normal { get; }
}

public interface IImage : IDrawingElement
{
    dmat4 Transformation { get; }
}

/// <summary>
/// A definition is both a drawing element and an entities host. Entities is redeclared with new so
/// that both bases resolve to one member.
/// </summary>
public interface IComponentDefinition : IDrawingElement, IEntitiesHost
{
    string Name { get; set; }
    string Path { get; }
    new IEntities Entities { get; }
    IBehavior Behavior { get; }
    IComponentInstance[] GetInstances();
    void SaveAs(string filePath);
}

/// <summary>
/// An instance places its definition's entities with its own Transformation, which is settable
/// here, while a group's is read-only.
/// </summary>
public interface IComponentInstance : IDrawingElement, IGlueable
{
    string Name { get; }
    IComponentDefinition Definition { get; }
    dmat4 Transformation { get; set; }
}

public interface IGroup : IDrawingElement, IGlueable
{
    string Name { get; }
    IComponentDefinition Definition { get; }
    IEntities Entities { get; }
    dmat4 Transformation { get; }
}

public interface IBehavior : IEntity
{
    bool AlwaysFaceCamera { get; set; }
    bool ShadowsFaceSun { get; }
    /// <summary>
    /// A flag set; the bits are listed in ScaleMask.
    /// </summary>
    ScaleMask NoScaleMask { get; set; }
}

/// <summary>
/// The entities inside a model or definition. Parent leads back to that owner.
/// </summary>
public interface IEntities
{
    IEntity[] ToArray();
    void AddObserver(IEntitiesObserver observer);
    void RemoveObserver(IEntitiesObserver observer);
    /// <summary>
    /// Replaces the collection's contents with faces built from points, which triangleIndices
    /// indexes into.
    /// </summary>
    void ClearAndAddFaces(dvec3[] points, int[] triangleIndices);
    void AddBoundingBoxEdges(dvec3 min, dvec3 max);
    IComponentInstance AddInstance(IComponentDefinition definition, dmat4 transformation);
    void EraseEntities(params IEntity[] entities);
    IEntitiesHost Parent { get; }
}

/// <summary>
/// A collection of dictionaries that is itself an entity and can be enumerated. The indexer may
/// return null for a name.
/// </summary>
public interface IAttributeDictionaries : IEntity, IEnumerable<IAttributeDictionary>
{
    IAttributeDictionary? this[string name] { get; }
}

public interface IAttributeDictionary : IEntity
{
    string Name { get; }
    /// <summary>
    /// Keys and values are strings. The indexer and GetKeys may yield null.
    /// </summary>
    string? this[string key] { get; set; }
    string[]? GetKeys();
    string? DeleteKey(string key);
}

public interface ILayer : IEntity
{
    bool IsVisible { get; }
    bool IsLayerZero { get; }
    string? Name { get; }
    ILayerFolder? Folder { get; }
}

public interface ILayerFolder : IEntity
{
    bool IsVisible { get; }
    ILayerFolder[] GetFolders();
    ILayerFolder? GetFolder();
    ILayer[] GetLayers();
}

public interface ILayers : IEntity
{
    void AddObserver(ILayersObserver observer);
    void RemoveObserver(ILayersObserver observer);
    ILayer[] GetAllLayers();
}
