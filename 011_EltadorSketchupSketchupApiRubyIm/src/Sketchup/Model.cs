/*
 * Exposes a host model object by sending Ruby method calls to it through the RubyId.Call helpers
 * and wrapping each result in a fresh managed wrapper, so every property read goes back to Ruby
 * and nothing is cached. Several members reach the model's definitions collection, and the
 * section-plane pair treats the model and every definition as containers whose active plane is
 * read or written. Observer and tool members convert managed objects to their Ruby counterparts
 * before passing them on. Two unmanaged callbacks serve Ruby hash iteration, reading a
 * caller-supplied tuple through a raw pointer and appending parsed transformations to the managed
 * collections it holds.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.RubyImpl.Geom;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal class Model : RubyInstance, IModel, IEntitiesHost, IDisposable
{
    /// <summary>
    /// Converted once and kept as static fields for reuse by the definition scan and the
    /// section-plane helpers, while other members convert string literals on every call.
    /// </summary>
    private static readonly RubyId IdInstances = "instances";
    private static readonly RubyId IdEntities = "entities";
    private static readonly RubyId IdActiveSectionPlane = "active_section_plane";
    private static readonly RubyId IdSetActiveSectionPlane = "active_section_plane=";

    public Model(RubyValue value) : base(value) { }

    #region IModel

    /// <summary>
    /// The identity comes from the object_id of the model's definitions collection, not from the
    /// model's own Ruby object.
    /// </summary>
    public long UniqueId => (long)((RubyId)"object_id").Call(((RubyId)"definitions").Call(Value));

    public IAttributeDictionary? AttributeDictionary(string name, bool create = false)
    {
        // With create false a missing dictionary comes back as nil, which maps to null here rather
        // than to a wrapper around nil.
        RubyValue attDictionary = ((RubyId)"attribute_dictionary").Call(Value, name, create);
        if (attDictionary == RubyValue.Nil)
            return null;

        return new AttributeDictionary(attDictionary);
    }

    public IAttributeDictionaries? AttributeDictionaries
    {
        get
        {
            RubyValue attDictionaries = ((RubyId)"attribute_dictionaries").Call(Value);
            if (attDictionaries == RubyValue.Nil)
                return null;
            
            return new AttributeDictionaries(attDictionaries);
        }
    }

    public Tuple<dvec3, dvec3> Bounds
    {
        get
        {
            // Only the min and max corners of the Ruby bounding box are read, and they are
            // returned as Item1 and Item2 in that order.
            RubyValue bounds = ((RubyId)"bounds").Call(Value);
            dvec3 min = Point3D.ToDvec(((RubyId)"min").Call(bounds));
            dvec3 max = Point3D.ToDvec(((RubyId)"max").Call(bounds));
            return new(min, max);
        }
    }

    public IEntities Entities => new Entities(((RubyId)"entities").Call(Value));
    
    public ILayers Layers => new Layers(((RubyId)"layers").Call(Value));
    
    public IPages Pages => new Pages(((RubyId)"pages").Call(Value));
    
    public dmat4 EditTransform => Transformation.ToMat(((RubyId)"edit_transform").Call(Value));
    
    public ISelection Selection => new Selection(((RubyId)"selection").Call(Value));
    
    public string Title => (string)((RubyId)"title").Call(Value);
    
    public string Path => (string)((RubyId)"path").Call(Value);
        
    public IEntity?[] ActivePath
    {
        get 
        {
            RubyValue path = ((RubyId)"active_path").Call(Value);
            // A nil path becomes an empty array, and elements can be null wherever Entity.Create
            // gives null for a value.
            if (path == RubyValue.Nil)
                return Array.Empty<IEntity>();
            return Array.ConvertAll((RubyValue[])path, Entity.Create);
        }
    }

    public IMaterials Materials => new Materials(((RubyId)"materials").Call(Value));

    public bool IsGeoreferenced => (bool)((RubyId)"georeferenced?").Call(Value);

    public IShadowInfo ShadowInfo => new ShadowInfo(((RubyId)"shadow_info").Call(Value));
    
    public IRenderingOptions RenderingOptions => new RenderingOptions(((RubyId)"rendering_options").Call(Value));
    
    public IOptionsManager Options => new OptionsManager(((RubyId)"options").Call(Value));

    public bool IsValid => (bool)((RubyId)"valid?").Call(Value);
 
    public void AddObserver(IModelObserver observer)
    {
        var observerValue = ModelObserver.GetRubyValue(observer);
        ((RubyId)"add_observer").Call(Value, observerValue);
    }
    
    public void RemoveObserver(IModelObserver observer)
    {
        var observerValue = ModelObserver.GetRubyValue(observer);
        ((RubyId)"remove_observer").Call(Value, observerValue);
    }
    
    /// <summary>
    /// Definitions observers are registered on the model's definitions collection, not on the model
    /// itself.
    /// </summary>
    public void AddObserver(IDefinitionsObserver observer)
    {
        var observerValue = DefinitionsObserver.GetRubyValue(observer);
        ((RubyId)"add_observer").Call(((RubyId)"definitions").Call(Value), observerValue);
    }
    
    public void RemoveObserver(IDefinitionsObserver observer)
    {
        var observerValue = DefinitionsObserver.GetRubyValue(observer);
        ((RubyId)"remove_observer").Call(((RubyId)"definitions").Call(Value), observerValue);
    }
    
    public void AddObserver(IToolsObserver observer)
    {
        // The tools object is fetched again on each call, and the observer is added to it, not to
        // the model.
        RubyValue toolsValue = ((RubyId)"tools").Call(Value);
        var observerValue = ToolsObserver.GetRubyValue(observer);
        ((RubyId)"add_observer").Call(toolsValue, observerValue);
    }
    
    public void RemoveObserver(IToolsObserver observer)
    {
        RubyValue toolsValue = ((RubyId)"tools").Call(Value);
        var observerValue = ToolsObserver.GetRubyValue(observer);
        ((RubyId)"remove_observer").Call(toolsValue, observerValue);
    }

    public void SelectTool(ITool tool) => ((RubyId)"select_tool").Call(Value, Tool.GetRubyValue(tool));

    public bool PushTool(ITool tool)
    {
        RubyValue toolsValue = ((RubyId)"tools").Call(Value);
        return (bool)((RubyId)"push_tool").Call(toolsValue, Tool.GetRubyValue(tool));
    }
    
    public void PopTool()
    {
        // Unlike PushTool, the result of pop_tool is discarded.
        RubyValue toolsValue = ((RubyId)"tools").Call(Value);
        ((RubyId)"pop_tool").Call(toolsValue);
    }

    /// <summary>
    /// Taken as an array through to_a, and each element is wrapped directly as a
    /// ComponentDefinition without going through Entity.Create.
    /// </summary>
    public IComponentDefinition[] Definitions() => Array.ConvertAll((RubyValue[])((RubyId)"to_a").Call(((RubyId)"definitions").Call(Value)), v => (IComponentDefinition)new ComponentDefinition(v));

    /// <summary>
    /// The search is linear. It fetches every definition's instance list and compares Ruby values
    /// with Contains, so the cost grows with definitions times instances, and an entity that no
    /// list contains gives null.
    /// </summary>
    public IComponentDefinition? GetDefinitionOfEntity(IEntity entity)
    {
        var entityValue = ((IRubyInstance)entity).Value;
        foreach (var value in (RubyValue[])((RubyId)"to_a").Call(((RubyId)"definitions").Call(Value)))
        {
            RubyValue[] instances = (RubyValue[])IdInstances.Call(value);
            if (instances.Contains(entityValue))
            {
                return new ComponentDefinition(value);
            }
        }

        return null;
    }

    public dvec4? ActiveSectionPlane()
    {
        // Only the model's top-level entities are read; active planes inside definitions are
        // handled by GetAllSectionPlanes.
        var activeSectionPlaneValue = ((RubyId)"active_section_plane").Call(((RubyId)"entities").Call(Value));
        if (activeSectionPlaneValue == RubyValue.Nil)
            return null;

        RubyValue[] plane = (RubyValue[])((RubyId)"get_plane").Call(activeSectionPlaneValue);
        // Any plane array whose length is not four gives null, which keeps the indexing below in
        // range; [0,0,1,-5] becomes dvec4(0,0,1,-5) in the same order.
        if (plane.Length != 4)
            return null;
        
        var values = Array.ConvertAll(plane, x => (double)x);
        return new dvec4(
            values[0],
            values[1],
            values[2],
            values[3]);
    }

    public Dictionary<IEntities, IEntity> GetAllSectionPlanes()
    {   
        // Keys are Entities wrappers built here, and ApplyAllSectionPlanes looks them up with
        // newly built wrappers, so the Entities type's equality decides which entries match.
        Dictionary<IEntities, IEntity> result = new Dictionary<IEntities, IEntity>();
        void AddSectionPlane(RubyValue container)
        {
            RubyValue entities = container.Call(IdEntities);
            RubyValue value = entities.Call(IdActiveSectionPlane);
            // Containers without an active plane get no entry, so their absence later makes the
            // apply step write nil.
            if (value != RubyValue.Nil)
            {
                result[new Entities(entities)] = new Entity(value);
            }
        }

        // The model's own entities are handled first, followed by every definition's entities.
        AddSectionPlane(Value);
        foreach (RubyValue value in (RubyValue[])((RubyId)"to_a").Call(((RubyId)"definitions").Call(Value)))
        {
            AddSectionPlane(value);
        }
        
        return result;
    }
    
    public void ApplyAllSectionPlanes(Dictionary<IEntities, IEntity> sectionPlanes)
    {
        void ApplySectionPlane(RubyValue container)
        {
            RubyValue value = container.Call(IdEntities);
            // Every container is written, including those missing from the dictionary, which are
            // set to nil; an empty dictionary therefore sets every active section plane to nil.
            var sectionPlane = sectionPlanes.TryGetValue(new Entities(value), out var entity) ? ((IRubyInstance)entity).Value : RubyValue.Nil;
            value.Call(IdSetActiveSectionPlane, sectionPlane);
        }
        
        ApplySectionPlane(Value);
        foreach (RubyValue value in (RubyValue[])((RubyId)"to_a").Call(((RubyId)"definitions").Call(Value)))
        {
            ApplySectionPlane(value);
        }
    }
    
    public IComponentDefinition CreateDefinition(string name)
    {
        // A null from Entity.Create throws the exception here, and a result of another wrapper
        // type makes the cast throw InvalidCastException.
        return (ComponentDefinition?)Entity.Create(((RubyId)"add").Call(((RubyId)"definitions").Call(Value), name)) ?? throw new Exception("ComponentDefinition could not be created");
    }

    public IComponentInstance CreateInstance(IComponentDefinition definition, dmat4 transformation)
    {
        // The instance goes into active_entities, the currently edited context, not into the
        // model's top-level entities.
        RubyValue activeEntities = ((RubyId)"active_entities").Call(Value);
        RubyValue rbTransformation = Transformation.ToRuby(transformation);
        return new ComponentInstance(((RubyId)"add_instance").Call(activeEntities, ((IRubyInstance)definition).Value, rbTransformation));
    }

    public void PlaceComponent(IComponentDefinition definition, bool repeat)
    {
        ((RubyId)"place_component").Call(Value, ((IRubyInstance)definition).Value, repeat);
    }

    /// <summary>
    /// The two middle arguments are always true and false, so only the name and the transparent
    /// flag vary between calls.
    /// </summary>
    public bool StartOperation(string name, bool transparent) => (bool)Value.Call((RubyId)"start_operation", name, true, false, transparent);

    public bool AbortOperation() => (bool)((RubyId)"abort_operation").Call(Value);

    public bool CommitOperation() => (bool)((RubyId)"commit_operation").Call(Value);

    public bool CloseActive() => (bool)((RubyId)"close_active").Call(Value);

    public IEntity?[] FindEntityById(params EntityId[] entityIds)
    {
        // All ids go over in one Ruby array, and each returned value passes through Entity.Create,
        // so results that cannot be wrapped come back as null elements.
        var ids = RubyValue.CreateArray(entityIds, x => x.Value);
        return Array.ConvertAll((RubyValue[])((RubyId)"find_entity_by_id").Call(Value, ids), Entity.Create);
    }

    public dvec3? RayTest(dvec3 point, dvec3 direction)
    {
        var pointValue = Point3D.ToRuby(point);
        var directionValue = Vector3D.ToRuby(direction);

        var array = RubyValue.CreateArray([pointValue, directionValue]);
        // A nil result means no hit and gives null; otherwise only the first element is read and
        // converted as the hit point.
        var result = ((RubyId)"raytest").Call(Value, array, RubyValue.True);
        if (result == RubyValue.Nil)
            return null;

        return Point3D.ToDvec(((RubyValue[])result)[0]);
    }

    public IView ActiveView => new View(((RubyId)"active_view").Call(Value));

    #endregion

    /// <summary>
    /// Every element must be a hash with a "transformation" key, and the resulting matrices keep
    /// the order of the Ruby array.
    /// </summary>
    private dmat4[] ParseTransformations(RubyValue instances) => Array.ConvertAll((RubyValue[])instances, hash => Transformation.ToMat(RubyApi.rb_hash_aref(hash, (RubyValue)(RubyId)"transformation")));
    
    private RubyValue GetRenderInstances()
    {
        // The Common constant and its render_instances method are both checked before use, and if
        // either is absent the result is nil rather than an exception.
        if ((bool)((RubyId)"const_defined?").Call(RubyApi.Object, "Common"))
        {
            RubyValue common = RubyApi.rb_const_get(RubyApi.Object, (RubyId)"Common");
            if ((bool)((RubyId)"respond_to?").Call(common, "render_instances"))
            {
                return RubyApi.rb_hash_aref(((RubyId)"render_instances").Call(common), GetModelId());
            }
        }
        return RubyValue.Nil;
    }
    
    /// <summary>
    /// This key uses entityID of the definitions collection, unlike UniqueId, which uses object_id.
    /// </summary>
    private RubyValue GetModelId() => ((RubyId)"entityID").Call(((RubyId)"definitions").Call(Value));

    [UnmanagedCallersOnly]
    internal static unsafe StRetval CollectInstanceTransforms(RubyValue definition, RubyValue instances, RubyValue data)
    {
        try
        {
            // The data argument is treated as the address of a (Dictionary, Model) value tuple,
            // and the cast is unchecked, so the caller must pass exactly this layout and keep it
            // alive during the iteration.
            ref var tuple = ref Unsafe.AsRef<(Dictionary<IComponentDefinition, dmat4[]> InstanceTransforms, Model Model)>((void*)(nint)data);
            Dictionary<IComponentDefinition, dmat4[]> definitionTransforms = tuple.InstanceTransforms;
            Model model = tuple.Model;
            dmat4[] instanceTransforms = model.ParseTransformations(instances);
            ComponentDefinition instanceDefinition = new (definition);
            // When a definition is already present, the earlier transforms stay first; existing
            // [A,B] plus new [C] gives [A,B,C].
            if (definitionTransforms.TryGetValue(instanceDefinition, out dmat4[] transformations))
            {
                instanceTransforms = transformations.Concat(instanceTransforms).ToArray();
            }
            definitionTransforms[instanceDefinition] = instanceTransforms;
        }
        catch (Exception e) { RubyApi.LogException(e); }

        return StRetval.Continue;
    }

    [UnmanagedCallersOnly]
    internal static unsafe StRetval CollectComponentTransforms(RubyValue plugin, RubyValue definitions, RubyValue data)
    {
        try
        {
            // Same unchecked pointer cast as above, but the tuple layout here is (List,
            // definition, Model).
            ref var tuple = ref Unsafe.AsRef<(List<dmat4> ComponentTransformations, IComponentDefinition Component, Model Model)>((void*)(nint)data);
            List<dmat4> transformations = tuple.ComponentTransformations;
            var component = tuple.Component;
            Model model = tuple.Model;
            
            // The definitions hash of each plugin is looked up by the component's Ruby value, and
            // a nil entry adds nothing, so the list collects matches from every plugin in
            // iteration order.
            RubyValue instances = RubyApi.rb_hash_aref(definitions, ((IRubyInstance)component).Value);
            if (instances != RubyValue.Nil)
            {
                dmat4[] componentTransformations = model.ParseTransformations(instances);
                transformations.AddRange(componentTransformations);
            }
        }
        catch (Exception e) { RubyApi.LogException(e); }

        return StRetval.Continue;
    }

    /// <summary>
    /// A nil value gives null rather than a wrapper around nil.
    /// </summary>
    public static IModel? Create(RubyValue value) => value != RubyValue.Nil ? new Model(value) : null;
    
    /// <summary>
    /// Disposing does nothing, and the Ruby model object is not affected.
    /// </summary>
    void IDisposable.Dispose() { }
}
