/*
 * Wraps one Ruby model object and forwards nearly every member to a Ruby method through
 * rb_funcallv. Results come back as GlmSharp vectors and matrices or as wrapper objects, and the
 * only state kept is the Ruby value, so every read reflects the model as it is at that moment.
 * GetAllSectionPlanes and ApplyAllSectionPlanes form a capture-and-restore pair over the model
 * root and every definition. The two unmanaged callbacks at the end run during native hash
 * iteration. Each receives a pointer to a managed tuple and fills it with transformations through
 * ParseTransformations.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.RubyImpl.Geom;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal partial class Model(RubyValue value)
    : RubyInstance(value), IModel, IEntitiesHost, IDisposable
{
    /// <summary>
    /// Uses the Ruby object_id of the definitions collection, not the entityID that GetModelId
    /// returns, so the two identifiers are not interchangeable.
    /// </summary>
    public long UniqueId => (long)RubyApi.rb_funcallv(RubyApi.rb_funcallv(Value, "definitions"), "object_id");

    public IAttributeDictionary AttributeDictionary(string name, bool create = false) => Entity.Create<IAttributeDictionary>(RubyApi.rb_funcallv(Value, "attribute_dictionary", name, create));
    public IAttributeDictionaries AttributeDictionaries => Entity.Create<IAttributeDictionaries>(RubyApi.rb_funcallv(Value, "attribute_dictionaries"));
    /// <summary>
    /// Item1 is the minimum corner of the model's bounding box and Item2 is the maximum corner.
    /// </summary>
    public Tuple<dvec3, dvec3> Bounds
    {
        get
        {
            var bounds = RubyApi.rb_funcallv(Value, "bounds");
            var min = Point3D.ToDvec(RubyApi.rb_funcallv(bounds, "min"));
            var max = Point3D.ToDvec(RubyApi.rb_funcallv(bounds, "max"));

            return new(min, max);
        }
    }
    /// <summary>
    /// This is the model's root collection, which differs from the active_entities used by
    /// CreateInstance while a group or component is open for editing.
    /// </summary>
    public IEntities Entities => new Entities(RubyApi.rb_funcallv(Value, "entities"));
    public ILayers Layers => Entity.Create<ILayers>(RubyApi.rb_funcallv(Value, "layers"));
    public IPages Pages => Entity.Create<Pages>(RubyApi.rb_funcallv(Value, "pages"));
    public dmat4 EditTransform => Transformation.ToMat(RubyApi.rb_funcallv(Value, "edit_transform"));
    public ISelection Selection => new Selection(RubyApi.rb_funcallv(Value, "selection"));
    public string Title => (string)RubyApi.rb_funcallv(Value, "title");
    public string Path => (string)RubyApi.rb_funcallv(Value, "path");
    public IEntity[] GetActivePath()
    {
        // Ruby returns nil when nothing is open for editing, which maps to an empty array.
        var path = RubyApi.rb_funcallv(Value, "active_path");
        if (path == RubyValue.Nil)
        {
            return [];
        }

        // Elements that Entity.Create cannot wrap become null and are dropped, so the result can
        // be shorter than the Ruby path.
        return ((RubyValue[])path).Select(Entity.Create<IEntity>).Where(v => v != null).ToArray();
    }
    public IMaterials Materials => new Materials(RubyApi.rb_funcallv(Value, "materials"));
    public bool IsGeoreferenced => (bool)RubyApi.rb_funcallv(Value, "georeferenced?");
    public IShadowInfo ShadowInfo => Entity.Create<IShadowInfo>(RubyApi.rb_funcallv(Value, "shadow_info"));
    public IEnvironments Environments => Entity.Create<Environments>(RubyApi.rb_funcallv(Value, "environments"));
    public IRenderingOptions RenderingOptions => Entity.Create<IRenderingOptions>(RubyApi.rb_funcallv(Value, "rendering_options"));
    public IOptionsManager Options => new OptionsManager(RubyApi.rb_funcallv(Value, "options"));
    public bool IsValid => (bool)RubyApi.rb_funcallv(Value, "valid?");

    /// <summary>
    /// Remove must be given the same observer that was added, because removal only works if
    /// GetRubyValue yields the same Ruby object both times.
    /// </summary>
    public void AddObserver(IModelObserver observer)
    {
        var rubyObserver = ModelObserver.GetRubyValue(observer);
        RubyApi.rb_funcallv(Value, "add_observer", rubyObserver);
    }
    public void RemoveObserver(IModelObserver observer)
    {
        var rubyObserver = ModelObserver.GetRubyValue(observer);
        RubyApi.rb_funcallv(Value, "remove_observer", rubyObserver);
    }
    /// <summary>
    /// Definitions observers attach to the definitions collection rather than to the model.
    /// </summary>
    public void AddObserver(IDefinitionsObserver observer)
    {
        var rubyObserver = DefinitionsObserver.GetRubyValue(observer);

        var definitions = RubyApi.rb_funcallv(Value, "definitions");
        RubyApi.rb_funcallv(definitions, "add_observer", rubyObserver);
    }
    public void RemoveObserver(IDefinitionsObserver observer)
    {
        var rubyObserver = DefinitionsObserver.GetRubyValue(observer);

        var definitions = RubyApi.rb_funcallv(Value, "definitions");
        RubyApi.rb_funcallv(definitions, "remove_observer", rubyObserver);
    }
    public void AddObserver(IToolsObserver observer)
    {
        var rubyObserver = ToolsObserver.GetRubyValue(observer);

        var tools = RubyApi.rb_funcallv(Value, "tools");
        RubyApi.rb_funcallv(tools, "add_observer", rubyObserver);
    }
    public void RemoveObserver(IToolsObserver observer)
    {
        var rubyObserver = ToolsObserver.GetRubyValue(observer);

        var tools = RubyApi.rb_funcallv(Value, "tools");
        RubyApi.rb_funcallv(tools, "remove_observer", rubyObserver);
    }
    public void SelectTool(ITool tool)
    {
        var toolObj = Tool.GetRubyValue(tool);

        RubyApi.rb_funcallv(Value, "select_tool", toolObj);
    }
    /// <summary>
    /// Pushes onto the tool stack so that PopTool can return to the previous tool, unlike
    /// SelectTool, which replaces the current tool.
    /// </summary>
    public bool PushTool(ITool tool)
    {
        var toolObj = Tool.GetRubyValue(tool);

        var tools = RubyApi.rb_funcallv(Value, "tools");
        return (bool)RubyApi.rb_funcallv(tools, "push_tool", toolObj);
    }
    public void PopTool()
    {
        var tools = RubyApi.rb_funcallv(Value, "tools");
        RubyApi.rb_funcallv(tools, "pop_tool");
    }

    public IComponentDefinition[] Definitions()
    {
        var definitions = RubyApi.rb_funcallv(Value, "definitions");
        var defs = (RubyValue[])RubyApi.rb_funcallv(definitions, "to_a");

        return Array.ConvertAll(defs, Entity.Create<IComponentDefinition>);
    }
    /// <summary>
    /// Scans every definition's instance list and returns the first one containing the entity, or
    /// null if none does. The cost grows with definitions times instances, and an entity that is
    /// not an IRubyInstance throws InvalidCastException on the cast.
    /// </summary>
    public IComponentDefinition GetDefinitionOfEntity(IEntity entity)
    {
        var entityPointer = ((IRubyInstance)entity).Value;
        var defs = (RubyValue[])RubyApi.rb_funcallv(RubyApi.rb_funcallv(Value, "definitions"), "to_a");
        foreach (var definition in defs)
        {
            var instances = (RubyValue[])RubyApi.rb_funcallv(definition, IdInstances);
            if (instances.Contains(entityPointer))
            {
                return Entity.Create<IComponentDefinition>(definition);
            }
        }

        return null;
    }
    public dvec4? ActiveSectionPlane()
    {
        var plane = RubyApi.rb_funcallv(RubyApi.rb_funcallv(Value, "entities"), "active_section_plane");
        if (plane == RubyValue.Nil)
        {
            return null;
        }

        // get_plane yields four plane coefficients; for example [0, 0, 1, -5] becomes dvec4(0, 0,
        // 1, -5). Any other length yields null.
        var section = (RubyValue[])RubyApi.rb_funcallv(plane, "get_plane");
        if (section.Length != 4)
        {
            return null;
        }

        var s = Array.ConvertAll(section, x => (double)x);
        return new(s[0], s[1], s[2], s[3]);
    }
    /// <summary>
    /// Records the active section plane of the model root and of each definition's entities, keyed
    /// by a fresh Entities wrapper. Containers with no active plane, or whose plane Entity.Create
    /// rejects, get no entry.
    /// </summary>
    public Dictionary<IEntities, IEntity> GetAllSectionPlanes()
    {
        var sectionPlanes = new Dictionary<IEntities, IEntity>();
        void AddSectionPlane(RubyValue container)
        {
            var activeEntities = RubyApi.rb_funcallv(container, IdEntities);
            var plane = RubyApi.rb_funcallv(activeEntities, IdActiveSectionPlane);
            if (plane == RubyValue.Nil)
            {
                return;
            }
            var sectionPlane = Entity.Create<IEntity>(plane);
            if (sectionPlane == null)
            {
                return;
            }
            // Later lookups by a new wrapper around the same entities only match if Entities
            // compares by the wrapped value.
            sectionPlanes[new Entities(activeEntities)] = sectionPlane;
        }

        AddSectionPlane(Value);
        var defs = (RubyValue[])RubyApi.rb_funcallv(RubyApi.rb_funcallv(Value, "definitions"), "to_a");
        foreach (var definition in defs)
        {
            AddSectionPlane(definition);
        }

        return sectionPlanes;
    }
    /// <summary>
    /// Restores a map taken from GetAllSectionPlanes, visiting the same containers in the same
    /// order.
    /// </summary>
    public void ApplyAllSectionPlanes(Dictionary<IEntities, IEntity> sectionPlanes)
    {
        void ApplySectionPlane(RubyValue container)
        {
            var activeEntities = RubyApi.rb_funcallv(container, IdEntities);
            // A container with no entry is set to nil, which clears any plane activated since the
            // capture rather than leaving it in place.
            var plane = sectionPlanes.TryGetValue(new Entities(activeEntities), out var planeObj) ? ((IRubyInstance)planeObj).Value : RubyValue.Nil;
            RubyApi.rb_funcallv(activeEntities, IdSetActiveSectionPlane, plane);
        }
        ApplySectionPlane(Value);
        var defs = (RubyValue[])RubyApi.rb_funcallv(RubyApi.rb_funcallv(Value, "definitions"), "to_a");
        foreach (var definition in defs)
        {
            ApplySectionPlane(definition);
        }

    }

    /// <summary>
    /// Throws instead of returning null, so callers can rely on a usable definition.
    /// </summary>
    public IComponentDefinition CreateDefinition(string name)
    {
        var definition = Entity.Create<IComponentDefinition>(RubyApi.rb_funcallv(RubyApi.rb_funcallv(Value, "definitions"), "add", name));
        if (definition == null)
        {
            throw new Exception("ComponentDefinition could not be created");
        }

        return definition;
    }
    public IComponentInstance CreateInstance(IComponentDefinition definition, dmat4 transformation)
    {
        // Adds the instance into whichever entities are currently open for editing, not
        // necessarily the model root. The result is passed on without a null check.
        var activeEntities = RubyApi.rb_funcallv(Value, "active_entities");
        var trans = Transformation.ToRuby(transformation);
        var instance = Entity.Create<IComponentInstance>(RubyApi.rb_funcallv(activeEntities, "add_instance", ((IRubyInstance)definition).Value, trans));

        return instance;
    }

    public void PlaceComponent(IComponentDefinition definition, bool repeat)
    {
        RubyApi.rb_funcallv(Value, "place_component", ((IRubyInstance)definition).Value, repeat);
    }

    public bool StartOperation(string name, bool transparent)
    {
        // The positional arguments follow the Ruby start_operation order: the name, then
        // disable_ui set to true, next_transparent set to false, and finally the caller's
        // transparent flag. Each successful start should be closed by CommitOperation or
        // AbortOperation.
        return (bool)RubyApi.rb_funcallv(Value, "start_operation", name, true, false, transparent);
    }
    public bool AbortOperation()
    {
        return (bool)RubyApi.rb_funcallv(Value, "abort_operation");
    }
    public bool CommitOperation()
    {
        return (bool)RubyApi.rb_funcallv(Value, "commit_operation");
    }

    public bool CloseActive()
    {
        return (bool)RubyApi.rb_funcallv(Value, "close_active");
    }

    /// <summary>
    /// Entries that Entity.Create turns into null are dropped, so the result can be shorter than
    /// entityIds and positions need not line up.
    /// </summary>
    public IEntity[] FindEntityById(params EntityId[] entityIds)
        => ((RubyValue[])RubyApi.rb_funcallv(Value, "find_entity_by_id", RubyValue.CreateArray(entityIds, x => x.Value)))
            .Select(Entity.Create<IEntity>).Where(v => v != null).ToArray();

    public dvec3? RayTest(dvec3 point, dvec3 direction)
    {
        var args = RubyValue.CreateArray(
            [
                Point3D.ToRuby(point), Vector3D.ToRuby(direction)
            ]);

        // Ruby returns nil on a miss. On a hit it returns an array whose first element is the hit
        // point, and the rest is discarded here.
        var result = RubyApi.rb_funcallv(Value, "raytest", args, RubyValue.True);
        if (result == RubyValue.Nil)
        {
            return null;
        }

        var resultArray = (RubyValue[])result;
        return Point3D.ToDvec(resultArray[0]);
    }

    public IView ActiveView => new View(RubyApi.rb_funcallv(Value, "active_view"));

    /// <summary>
    /// Turns Ruby nil into a C# null instead of a wrapper around nil.
    /// </summary>
    public static IModel Create(RubyValue value)
    {
        if (value == RubyValue.Nil)
        {
            return null;
        }

        return new Model(value);
    }

    void IDisposable.Dispose()
    {
    }

    /// <summary>
    /// Cached method ids used by the section-plane loops, which call these methods once per
    /// definition. The last one is the Ruby setter form.
    /// </summary>
    private static readonly RubyId IdInstances = "instances";
    private static readonly RubyId IdEntities = "entities";
    private static readonly RubyId IdActiveSectionPlane = "active_section_plane";
    private static readonly RubyId IdSetActiveSectionPlane = "active_section_plane=";

    /// <summary>
    /// Each element must be a Ruby hash with a transformation key, which is looked up as a symbol
    /// and converted to a dmat4, keeping the input order.
    /// </summary>
    private dmat4[] ParseTransformations(RubyValue instances)
    {
        return Array.ConvertAll((RubyValue[])instances, hash =>
        {
            var transform = RubyApi.rb_hash_aref(hash, (RubyId)"transformation");
            return Transformation.ToMat(transform);
        });
    }

    /// <summary>
    /// Checks that a top-level Common constant exists and responds to render_instances before
    /// calling it, which avoids a Ruby NameError or NoMethodError. The returned hash is then
    /// indexed by this model's id, and Nil is returned if either check fails.
    /// </summary>
    private RubyValue GetRenderInstances()
    {
        var defined = RubyApi.rb_funcallv(RubyApi.Object, "const_defined?", "Common");
        if ((bool)defined)
        {
            var common = RubyApi.rb_const_get(RubyApi.Object, "Common");
            var renderInstancesSupported = RubyApi.rb_funcallv(common, "respond_to?", "render_instances");
            if ((bool)renderInstancesSupported)
            {
                var allInstances = RubyApi.rb_funcallv(common, "render_instances");
                return RubyApi.rb_hash_aref(allInstances, GetModelId());
            }
        }

        return RubyValue.Nil;
    }

    private RubyValue GetModelId()
    {
        return RubyApi.rb_funcallv(RubyApi.rb_funcallv(Value, "definitions"), "entityID");
    }

    /// <summary>
    /// Exceptions are logged and never escape, because an exception crossing an
    /// UnmanagedCallersOnly boundary ends the process. Continue is always returned so the iteration
    /// reaches every entry.
    /// </summary>
    [UnmanagedCallersOnly]
    internal static unsafe StRetval ParseDefinitionCallback(RubyValue definition, RubyValue instances, RubyValue data)
    {
        try
        {
            // data must point to a live tuple of exactly this type for the whole iteration, since
            // AsRef reinterprets the pointer without any check.
            var (dict, model) = System.Runtime.CompilerServices.Unsafe.AsRef<(Dictionary<IComponentDefinition, dmat4[]>, Model)>((void*)(nint)data);
            var trans = model.ParseTransformations(instances);
            var entity = Entity.Create<IComponentDefinition>(definition);
            if (entity != null)
            {
                if (dict.TryGetValue(entity, out var oldTrans))
                {
                    // Transformations for a definition that was already seen are appended. For
                    // example, 2 stored plus 3 new gives 5, with the older ones first.
                    trans = [.. oldTrans, .. trans];
                }

                dict[entity] = trans;
            }
        }
        catch (Exception ex)
        {
            RubyApi.LogException(ex);
        }

        return StRetval.Continue;
    }

    /// <summary>
    /// Called once per plugin entry with that plugin's definitions hash. It appends the
    /// transformations recorded for the one definition in the tuple, so the list accumulates across
    /// all plugins.
    /// </summary>
    [UnmanagedCallersOnly]
    internal static unsafe StRetval ParseLocalDefinitionsCallback(RubyValue plugin, RubyValue definitions, RubyValue data)
    {
        try
        {
            var (list, definition, model) = System.Runtime.CompilerServices.Unsafe.AsRef<(List<dmat4>, IComponentDefinition, Model)>((void*)(nint)data);
            var instances = RubyApi.rb_hash_aref(definitions, ((IRubyInstance)definition).Value);
            // A plugin with no entry for the definition adds nothing.
            if (instances != RubyValue.Nil)
            {
                var transformations = model.ParseTransformations(instances);
                list.AddRange(transformations);
            }
        }
        catch (Exception ex)
        {
            RubyApi.LogException(ex);
        }

        return StRetval.Continue;
    }
}
