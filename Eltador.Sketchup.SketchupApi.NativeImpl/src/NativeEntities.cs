/*
 * Wraps a native entities collection, the contents of a model or a definition, and turns it into
 * an array of managed wrappers for its faces, component instances and groups. Each kind is read
 * with a count call followed by a fill call into an array of that size, and every wrapper gets
 * this collection as its host so it can reach its parent. The bounding box comes back as the
 * native struct unchanged. Observers and all editing methods throw NotSupportedException.
 */
using System.Runtime.InteropServices;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeEntities : IEntities
{
    private readonly EntitiesRef _handle;
    /// <summary>
    /// Passed on to every wrapper built in ToArray so they all share the same model.
    /// </summary>
    private readonly NativeSketchupModel _model;

    public readonly record struct EntitiesRef(nint Handle);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUEntitiesGetBoundingBox")]
    private static partial SUResult GetBoundingBox(EntitiesRef entities, out SUBoundingBox3D bbox);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUEntitiesGetNumFaces")]
    private static partial SUResult GetNumFaces(EntitiesRef entities, out long count);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUEntitiesGetFaces")]
    private static partial SUResult GetFaces(
        EntitiesRef entities,
        long len,
        [Out] NativeFace.FaceRef[] faces,
        out long count
    );

    [LibraryImport("SketchUpAPI", EntryPoint = "SUEntitiesGetNumGroups")]
    private static partial SUResult GetNumGroups(EntitiesRef entities, out long count);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUEntitiesGetGroups")]
    private static partial SUResult GetGroups(
        EntitiesRef entities,
        long len,
        [Out] NativeGroup.GroupRef[] groups,
        out long count
    );

    [LibraryImport("SketchUpAPI", EntryPoint = "SUEntitiesGetNumInstances")]
    private static partial SUResult GetNumInstances(EntitiesRef entities, out long count);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUEntitiesGetInstances")]
    private static partial SUResult GetInstances(
        EntitiesRef entities,
        long len,
        [Out] NativeComponentInstance.ComponentInstanceRef[] instances,
        out long count
    );

    /// <summary>
    /// Parent is whatever holds the collection, a model or a definition;
    /// NativeDrawingElement.IsTopLevel reads it through Host.
    /// </summary>
    public NativeEntities(NativeSketchupModel model, EntitiesRef handle, IEntitiesHost parent)
    {
        _model = model;
        _handle = handle;
        Parent = parent;
    }

    public IEntitiesHost Parent { get; }

    public IEntity[] ToArray()
    {
        // All three ref arrays are fetched before any wrapper is built.
        NativeFace.FaceRef[] faces = GetFaces();
        NativeComponentInstance.ComponentInstanceRef[] instances = GetInstances();
        NativeGroup.GroupRef[] groups = GetGroups();

        // Order in the result is faces, then instances, then groups; with 2 faces, 1 instance and
        // 3 groups the array has 6 items and the instance sits at index 2. No other entity kinds
        // are included.
        List<IEntity> entities = [];
        entities.AddRange(faces.Select(x => new NativeFace(_model, x, this)));
        entities.AddRange(instances.Select(x => new NativeComponentInstance(_model, x, this)));
        entities.AddRange(groups.Select(x => new NativeGroup(_model, x, this)));
        return [.. entities];
    }

    /// <summary>
    /// Count then fill: the array length equals the reported count and the same number is passed as
    /// capacity, so 0 faces gives an empty array. GetGroups and GetInstances below follow the same
    /// pattern.
    /// </summary>
    private NativeFace.FaceRef[] GetFaces()
    {
        GetNumFaces(_handle, out long count);
        NativeFace.FaceRef[] faces = new NativeFace.FaceRef[count];
        GetFaces(_handle, count, faces, out var retrieved);
        return faces;
    }

    private NativeGroup.GroupRef[] GetGroups()
    {
        GetNumGroups(_handle, out long count);
        NativeGroup.GroupRef[] groups = new NativeGroup.GroupRef[count];
        GetGroups(_handle, count, groups, out long retrieved);
        return groups;
    }

    private NativeComponentInstance.ComponentInstanceRef[] GetInstances()
    {
        GetNumInstances(_handle, out long count);
        NativeComponentInstance.ComponentInstanceRef[] instances =
            new NativeComponentInstance.ComponentInstanceRef[count];
        GetInstances(_handle, count, instances, out long retrieved);
        return instances;
    }

    public SUBoundingBox3D GetBoundingBox()
    {
        // Returned in the native SUBoundingBox3D layout, not converted to GlmSharp vectors.
        GetBoundingBox(_handle, out var bbox);
        return bbox;
    }

    public void AddObserver(IEntitiesObserver observer)
    {
        throw new NotSupportedException();
    }

    public void RemoveObserver(IEntitiesObserver observer)
    {
        throw new NotSupportedException();
    }

    public void ClearAndAddFaces(GlmSharp.dvec3[] points, int[] triangleIndices)
    {
        throw new NotSupportedException();
    }

    public void AddBoundingBoxEdges(GlmSharp.dvec3 min, GlmSharp.dvec3 max)
    {
        throw new NotSupportedException();
    }

    public IComponentInstance AddInstance(
        IComponentDefinition definition,
        GlmSharp.dmat4 transformation
    )
    {
        throw new NotSupportedException();
    }

    public void EraseEntities(params IEntity[] entities)
    {
        throw new NotSupportedException();
    }
}
