/*
 * Stand-in for the live-link viewer program's scene: keeps what the link sends by id (views by
 * name, as the link removes them by name) for the document it was last told of, notes calls on unknown ids as problems the way a
 * lenient viewer would, checks the references a renderer needs, and computes counts and bounds.
 */
using System.Numerics;
using CyreLor;
using Google.Protobuf.WellKnownTypes;

namespace LiveLinkViewer;

public sealed class ViewerScene
{
    private static readonly Task<Empty> Done = Task.FromResult(new Empty());

    public HandshakeAnswer Answer { get; init; }

    public ConnectionRequest? Handshake { get; private set; }

    public Dictionary<string, Model> Models { get; } = new();
    public Dictionary<string, Material> Materials { get; } = new();
    public Dictionary<string, Instance> Instances { get; } = new();
    public Dictionary<string, Light> Lights { get; } = new();
    public Dictionary<string, View> Views { get; } = new();

    public ChangeDocumentRequest? Document { get; set; }
    public Camera? Camera { get; set; }
    public CyreLor.Environment? Environment { get; set; }
    public int InitialUpdates { get; set; }
    public int FinishedUpdates { get; set; }

    /// <summary>Updates and removals of ids the viewer does not hold.</summary>
    public List<string> Problems { get; } = new();

    public event Action? Changed;

    internal void Connected(ConnectionRequest request) => Set(() => Handshake = request);

    internal Task<Empty> Add<T>(Dictionary<string, T> items, string id, T item) => Set(() => items[id] = item);

    internal Task<Empty> Update<T>(Dictionary<string, T> items, string id, T item) => Set(() =>
    {
        if (!items.ContainsKey(id))
            Problems.Add($"update of unknown {typeof(T).Name} {id}");
        items[id] = item;
    });

    internal Task<Empty> Remove<T>(Dictionary<string, T> items, string id) => Set(() =>
    {
        if (!items.Remove(id))
            Problems.Add($"removal of unknown {typeof(T).Name} {id}");
    });

    /// <summary>Another document: its scene starts empty.</summary>
    internal Task<Empty> ChangeDocument(ChangeDocumentRequest request) => Set(() =>
    {
        Document = request;
        Models.Clear();
        Materials.Clear();
        Instances.Clear();
        Lights.Clear();
        Views.Clear();
    });

    internal Task<Empty> Set(Action change)
    {
        lock (this)
            change();
        Changed?.Invoke();
        return Done;
    }

    /// <summary>Material and model ids that name nothing held, and index or attribute ranges that don't fit their vertices.</summary>
    public List<string> ReferenceProblems()
    {
        lock (this)
        {
            var problems = new List<string>();
            foreach (var model in Models.Values)
            foreach (var submesh in model.Meshes.SelectMany(mesh => mesh.Submeshes))
            {
                if (!Materials.ContainsKey(submesh.MaterialId))
                    problems.Add($"model {model.PersistentId}: unknown material {submesh.MaterialId}");
                if (submesh.BackMaterialId.Length > 0 && !Materials.ContainsKey(submesh.BackMaterialId))
                    problems.Add($"model {model.PersistentId}: unknown back material {submesh.BackMaterialId}");
                if (submesh.Indices.Count % 3 != 0 || submesh.Indices.Any(index => index < 0 || index >= submesh.Vertices.Count))
                    problems.Add($"model {model.PersistentId}: indices out of range");
                if (new[] { submesh.Normals.Count, submesh.Uvs.Count, submesh.VertexColors.Count }.Any(count => count != 0 && count != submesh.Vertices.Count))
                    problems.Add($"model {model.PersistentId}: attribute counts differ from the vertex count");
            }
            foreach (var instance in Instances.Values.Where(instance => !Models.ContainsKey(instance.ModelId)))
                problems.Add($"instance {instance.PersistentId}: unknown model {instance.ModelId}");
            return problems;
        }
    }

    public int VertexCount(string modelId)
    {
        lock (this)
            return Models[modelId].Meshes.SelectMany(mesh => mesh.Submeshes).Sum(submesh => submesh.Vertices.Count);
    }

    public int TriangleCount(string modelId)
    {
        lock (this)
            return Models[modelId].Meshes.SelectMany(mesh => mesh.Submeshes).Sum(submesh => submesh.Indices.Count / 3);
    }

    /// <summary>World bounds of every instance's vertices: each through its mesh's transform, then its instance's.</summary>
    public (Vector3 Min, Vector3 Max) WorldBounds()
    {
        lock (this)
        {
            var min = new Vector3(float.MaxValue);
            var max = new Vector3(float.MinValue);
            foreach (var instance in Instances.Values)
            foreach (var mesh in Models.TryGetValue(instance.ModelId, out var model) ? model.Meshes : [])
            foreach (var vertex in mesh.Submeshes.SelectMany(submesh => submesh.Vertices))
            {
                var world = Apply(instance.Transform, Apply(mesh.Transform, new Vector3(vertex.X, vertex.Y, vertex.Z)));
                min = Vector3.Min(min, world);
                max = Vector3.Max(max, world);
            }
            return (min, max);
        }
    }

    /// <summary>Row-major 3x3 matrix times the point as a column, then the offset; no transform leaves the point.</summary>
    private static Vector3 Apply(ApiTransform? transform, Vector3 point)
    {
        if (transform is null)
            return point;
        var m = transform.Matrix ?? new ApiMatrix { M00 = 1, M11 = 1, M22 = 1 };
        var offset = transform.Offset ?? new ApiVector();
        return new Vector3(
            m.M00 * point.X + m.M01 * point.Y + m.M02 * point.Z + offset.X,
            m.M10 * point.X + m.M11 * point.Y + m.M12 * point.Z + offset.Y,
            m.M20 * point.X + m.M21 * point.Y + m.M22 * point.Z + offset.Z);
    }
}
