/*
 * The exported world as the plug-in keeps it between exports: a tree that is changed by replacing
 * definitions (every instance of a definition follows), the materials by id, and the definitions
 * met while parsing.
 */
using Eltador.Cad.ExportedWorld;

namespace Eltador.WorldExport;

/// <summary>Definitions by export id, as a parser fills it; DefinitionAdded tells each new one.</summary>
public interface IComponentDefinitions
{
    /// <summary>
    /// SimpleComponentDefinitions raises this only when the indexer adds an id it did not hold;
    /// overwriting an id stays silent.
    /// </summary>
    event EventHandler<ExportedModelDefinition>? DefinitionAdded;
    bool TryGetValue(ExportId id, out ExportedModelDefinition definition);
    ExportedModelDefinition this[ExportId id] { get; set; }
}

public class SimpleComponentDefinitions : IComponentDefinitions
{
    /// <summary>
    /// The second constructor keeps the given dictionary itself, so the dictionary
    /// CreateOverlayComponentDefinitions seeds becomes this store.
    /// </summary>
    private readonly Dictionary<ExportId, ExportedModelDefinition> _definitions;

    public SimpleComponentDefinitions() : this(new Dictionary<ExportId, ExportedModelDefinition>())
    {
    }

    public SimpleComponentDefinitions(Dictionary<ExportId, ExportedModelDefinition> definitions) => _definitions = definitions;

    public event EventHandler<ExportedModelDefinition>? DefinitionAdded;

    /// <summary>
    /// When the id is missing, definition comes back as default (null) despite the non-null type.
    /// </summary>
    public bool TryGetValue(ExportId id, out ExportedModelDefinition definition) => _definitions.TryGetValue(id, out definition!);

    public ExportedModelDefinition this[ExportId id]
    {
        get => _definitions[id];
        set
        {
            // Checked before the write so that a replacement is not reported. The event fires
            // after the store, so a handler can already read the new value through the indexer.
            var added = !_definitions.ContainsKey(id);
            _definitions[id] = value;
            if (added)
            {
                DefinitionAdded?.Invoke(this, value);
            }
        }
    }
}

public interface IModifiableWorldTree
{
    ExportedModelInstance? RootInstance { get; }
    void Set(ExportedModelInstance? rootInstance);
    void Clear();

    /// <summary>Puts the new definition in the place of the old one in every instance of it.</summary>
    void Replace(ExportedModelDefinition oldDefinition, ExportedModelDefinition newDefinition);

    /// <summary>Puts the new instance in the place of the old one wherever it stands.</summary>
    void Replace(ExportedModelInstance oldInstance, ExportedModelInstance newInstance);

    /// <summary>The instance with this id; KeyNotFoundException when the tree has none.</summary>
    ExportedModelInstance GetInstance(ExportId id);

    /// <summary>The definition with this id; KeyNotFoundException when the tree has none.</summary>
    ExportedModelDefinition GetDefinition(ExportId id);
    bool TryGetDefinition(ExportId id, out ExportedModelDefinition definition);

    /// <summary>
    /// Rebuilds the tree from the leaves up: each definition, instance and face passes through its
    /// function; an instance mapped to null is dropped.
    /// </summary>
    void UpdateAll(Func<ExportedModelDefinition, ExportedModelDefinition> instanceDefinitionUpdate,
        Func<ExportedModelInstance, ExportedModelInstance?> instanceUpdate, Func<ExportedFace, ExportedFace> faceUpdate);

    /// <summary>The definitions with a face or a direct sub-instance on the layer.</summary>
    ExportedModelDefinition[] GetDefinitionsWithContentInLayer(ExportId layer);

    /// <summary>Definitions seeded with those of the tree, so a parser reuses them; new ones stay out of the tree.</summary>
    IComponentDefinitions CreateOverlayComponentDefinitions();
}

public class ModifiableWorldTree(ExportedModelInstance? rootInstance = null) : IModifiableWorldTree
{
    public ExportedModelInstance? RootInstance { get; private set; } = rootInstance;

    public void Set(ExportedModelInstance? rootInstance) => RootInstance = rootInstance;

    public void Clear() => RootInstance = null;

    /// <summary>
    /// Matches by reference or by record equality. UpdateAll passes on the original object when a
    /// definition's children are unchanged, so every use of the old definition is replaced and its
    /// parents are rebuilt.
    /// </summary>
    public void Replace(ExportedModelDefinition oldDefinition, ExportedModelDefinition newDefinition) =>
        UpdateAll(definition => ReferenceEquals(definition, oldDefinition) || definition == oldDefinition ? newDefinition : definition, x => x, x => x);

    /// <summary>
    /// Uses record equality, so any instance equal in value to the old one is swapped, the root
    /// included.
    /// </summary>
    public void Replace(ExportedModelInstance oldInstance, ExportedModelInstance newInstance) =>
        UpdateAll(x => x, instance => instance == oldInstance ? newInstance : instance, x => x);

    /// <summary>
    /// Searches the root and the direct sub-instances of each distinct definition, so an instance
    /// under a shared definition is looked at once. The root wins on a duplicate id, and an empty
    /// tree throws.
    /// </summary>
    public ExportedModelInstance GetInstance(ExportId id) =>
        AllDefinitions().SelectMany(definition => definition.SubInstances).Prepend(RootInstance).FirstOrDefault(x => x?.Id == id)
        ?? throw new KeyNotFoundException($"No instance {id} in the world");

    public ExportedModelDefinition GetDefinition(ExportId id) =>
        TryGetDefinition(id, out var definition) ? definition : throw new KeyNotFoundException($"No definition {id} in the world");

    public bool TryGetDefinition(ExportId id, out ExportedModelDefinition definition)
    {
        // Takes the first match in AllDefinitions order, so of two distinct definitions under one
        // id, the one met first wins. On an empty tree this gives null and false.
        definition = AllDefinitions().FirstOrDefault(x => x.Id == id)!;
        return definition != null;
    }

    public void UpdateAll(Func<ExportedModelDefinition, ExportedModelDefinition> instanceDefinitionUpdate,
        Func<ExportedModelInstance, ExportedModelInstance?> instanceUpdate, Func<ExportedFace, ExportedFace> faceUpdate)
    {
        // On an empty tree nothing changes, and none of the three functions is called.
        if (RootInstance == null)
        {
            return;
        }
        // Keyed by reference, so a definition shared by several instances is rebuilt and passed to
        // instanceDefinitionUpdate once, and every instance of it gets the same updated object.
        var done = new Dictionary<ExportedModelDefinition, ExportedModelDefinition>(ReferenceEqualityComparer.Instance);
        // If instanceUpdate maps the root to null, the root is kept with its updated definition
        // rather than dropped.
        var root = RootInstance with { Definition = Update(RootInstance.Definition) };
        RootInstance = instanceUpdate(root) ?? root;

        ExportedModelDefinition Update(ExportedModelDefinition definition)
        {
            if (done.TryGetValue(definition, out var updated))
            {
                return updated;
            }
            // Children are updated before their parent, which makes the rebuild run from the
            // leaves up; OfType drops the instances mapped to null.
            var subInstances = definition.SubInstances
                .Select(instance => instanceUpdate(instance with { Definition = Update(instance.Definition) }))
                .OfType<ExportedModelInstance>()
                .ToArray();
            // Faces are compared by equality, so the geometry object is kept when faceUpdate
            // changed nothing.
            var content = definition.Content is ExportedGeometry geometry && geometry.Faces.Select(faceUpdate).ToArray() is var faces && !faces.SequenceEqual(geometry.Faces)
                ? geometry with { Faces = faces }
                : definition.Content;
            // An unchanged definition stays the same object. If one leaf face changes, its
            // definition and each ancestor are rebuilt, while untouched siblings keep their
            // identity.
            var rebuilt = subInstances.SequenceEqual(definition.SubInstances) && Equals(content, definition.Content)
                ? definition
                : definition with { SubInstances = subInstances, Content = content };
            updated = instanceDefinitionUpdate(rebuilt);
            // Stored under the original, which is the object other instances still point at.
            done[definition] = updated;
            return updated;
        }
    }

    /// <summary>
    /// Only faces of this definition's own geometry and its direct sub-instances count; layers
    /// deeper down mark the nested definition, not this one.
    /// </summary>
    public ExportedModelDefinition[] GetDefinitionsWithContentInLayer(ExportId layer) =>
        AllDefinitions().Where(definition =>
                (definition.Content is ExportedGeometry geometry && geometry.Faces.Any(face => face.Layer == layer))
                || definition.SubInstances.Any(instance => instance.Layer == layer))
            .ToArray();

    public IComponentDefinitions CreateOverlayComponentDefinitions()
    {
        var definitions = new Dictionary<ExportId, ExportedModelDefinition>();
        foreach (var definition in AllDefinitions())
        {
            // TryAdd keeps the first definition met for a duplicate id. The returned store is
            // separate from the tree, so definitions a parser adds never reach it.
            definitions.TryAdd(definition.Id, definition);
        }
        return new SimpleComponentDefinitions(definitions);
    }

    /// <summary>
    /// Walks lazily and depth-first on a stack, yielding each definition once by reference,
    /// starting with the root's, and nothing on an empty tree. Each lookup starts the walk again
    /// from the root.
    /// </summary>
    private IEnumerable<ExportedModelDefinition> AllDefinitions()
    {
        if (RootInstance == null)
        {
            yield break;
        }
        var seen = new HashSet<ExportedModelDefinition>(ReferenceEqualityComparer.Instance);
        var open = new Stack<ExportedModelDefinition>([RootInstance.Definition]);
        while (open.TryPop(out var definition))
        {
            if (!seen.Add(definition))
            {
                continue;
            }
            yield return definition;
            foreach (var instance in definition.SubInstances)
            {
                open.Push(instance.Definition);
            }
        }
    }
}

public interface IModifiableMaterialsCollection
{
    void Set(IReadOnlyDictionary<ExportId, WorldGraphMaterial> materials);
    void Clear();
    void AddOrUpdate(ExportId id, WorldGraphMaterial material);
    void Remove(ExportId id);
    WorldGraphMaterials CreateSnapshot();
}

public class ModifiableMaterialsCollection : IModifiableMaterialsCollection
{
    private readonly Dictionary<ExportId, WorldGraphMaterial> _materials = new();

    /// <summary>
    /// Copies the entries, so later changes to the given dictionary do not reach this collection.
    /// </summary>
    public void Set(IReadOnlyDictionary<ExportId, WorldGraphMaterial> materials)
    {
        _materials.Clear();
        foreach (var (id, material) in materials)
        {
            _materials[id] = material;
        }
    }

    public void Clear() => _materials.Clear();

    public void AddOrUpdate(ExportId id, WorldGraphMaterial material) => _materials[id] = material;

    /// <summary>
    /// Removing an absent id does nothing.
    /// </summary>
    public void Remove(ExportId id) => _materials.Remove(id);

    /// <summary>
    /// The snapshot gets its own dictionary copy, so later AddOrUpdate or Remove calls here leave
    /// it as it was.
    /// </summary>
    public WorldGraphMaterials CreateSnapshot() => new(new Dictionary<ExportId, WorldGraphMaterial>(_materials));
}
