/*
 * A world handed to the renderer: the world with a context that numbers each instance by its path
 * from the root, so the renderer's instance ids can be turned back into host ids.
 */
using Eltador.Cad.ExportedWorld;

namespace Eltador.Cad.FlatWorld;

/// <summary>The ids of the instances from the root instance down to one instance.</summary>
public record TreePath(ExportId[] PathFromRootToLeaf)
{
    public virtual bool Equals(TreePath? other) => other is not null && PathFromRootToLeaf.SequenceEqual(other.PathFromRootToLeaf);

    public override int GetHashCode() => PathFromRootToLeaf.Aggregate(0, (hash, id) => HashCode.Combine(hash, id));
}

/// <summary>Numbers instance paths; a path keeps its number for the whole session.</summary>
public class FlatWorldContext
{
    private readonly Dictionary<TreePath, long> _ids = new();
    private readonly Dictionary<long, TreePath> _paths = new();

    public long MapInstance(TreePath path)
    {
        lock (_ids)
        {
            if (!_ids.TryGetValue(path, out var id))
            {
                id = _ids.Count + 1;
                _ids[path] = id;
                _paths[id] = path;
            }
            return id;
        }
    }

    public TreePath ReverseMapInstanceId(long instanceId)
    {
        lock (_ids)
        {
            return _paths.TryGetValue(instanceId, out var path) ? path : throw new KeyNotFoundException($"No instance {instanceId}");
        }
    }
}

public interface IFlatWorldHandle
{
    ExportedWorld.ExportedWorld World { get; }
    FlatWorldContext Context { get; }

    /// <summary>The flat id of each instance of the world, by its path.</summary>
    IReadOnlyDictionary<TreePath, long> InstanceIds { get; }
}

public class FlatWorldHandle : IFlatWorldHandle
{
    public FlatWorldHandle(ExportedWorld.ExportedWorld world, FlatWorldContext context)
    {
        World = world;
        Context = context;
        var ids = new Dictionary<TreePath, long>();
        Map(world.Geometry, []);
        InstanceIds = ids;

        void Map(ExportedModelInstance instance, ExportId[] parentPath)
        {
            var path = new TreePath([.. parentPath, instance.Id]);
            ids[path] = context.MapInstance(path);
            foreach (var child in instance.Definition.SubInstances)
            {
                Map(child, path.PathFromRootToLeaf);
            }
        }
    }

    public ExportedWorld.ExportedWorld World { get; }
    public FlatWorldContext Context { get; }
    public IReadOnlyDictionary<TreePath, long> InstanceIds { get; }
}
