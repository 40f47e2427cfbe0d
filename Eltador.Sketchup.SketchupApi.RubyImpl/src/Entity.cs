/*
 * Wraps the host's Ruby entity objects in typed managed objects and picks the wrapper type from
 * each object's Ruby class. The static constructor fills one shared table that maps a Ruby class
 * to a factory. Create looks a class up in that table; if the class has no entry, it walks up the
 * superclass chain to the nearest class that has one and caches that answer. Create returns null
 * for nil, for model objects and for entities the host reports as deleted. Every property calls
 * the Ruby method at the moment it is read and stores nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal class Entity : RubyInstance , IEntity {

    /// <summary>
    /// The table is keyed by Ruby class objects and starts with exact classes only. Entity has its
    /// own entry, so any subclass of the host's Entity class without a nearer entry still resolves
    /// to a plain Entity wrapper.
    /// </summary>
    static Entity() {
        // ModelClass is stored so that Create and CreateComponentInstance can return null for
        // model objects, for example when a parent lookup reaches the model.
        ModelClass = RubyApi.rb_const_get(Sketchup.SketchupModule, "Model");

        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "AttributeDictionaries")] = value => new AttributeDictionaries(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "AttributeDictionary")] = value => new AttributeDictionary(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Behavior")] = value => new Behavior(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "ComponentDefinition")] = value => new ComponentDefinition(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "ComponentInstance")] = value => new ComponentInstance(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Drawingelement")] = value => new DrawingElement(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Edge")] = value => new Edge(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Entity")] = value => new Entity(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Environment")] = value => new Environment(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Environments")] = value => new Environments(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Face")] = value => new Face(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Group")] = value => new Group(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Image")] = value => new Image(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Layer")] = value => new Layer(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "LayerFolder")] = value => new LayerFolder(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Layers")] = value => new Layers(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Material")] = value => new Material(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Page")] = value => new Page(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Pages")] = value => new Pages(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "RenderingOptions")] = value => new RenderingOptions(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "ShadowInfo")] = value => new ShadowInfo(value);
        Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Texture")] = value => new Texture(value);
    }

    /// <summary>
    /// Yields the superclasses nearest first and stops after Object. A class whose direct parent is
    /// Object yields only [Object]. Object itself yields nothing.
    /// </summary>
    private static IEnumerable<RubyValue> GetSuperClasses(RubyValue rubyClass) {
        while (rubyClass != RubyApi.Object) {
            rubyClass = RubyApi.rb_class_get_superclass(rubyClass);
            yield return rubyClass;
        }
    }

    protected Entity(RubyValue value) : base(value) { }

    /// <summary>
    /// Reads entityID from the host on every access and wraps the int in EntityId.
    /// </summary>
    public EntityId Id => new((int)RubyApi.rb_funcallv(Value, IdEntityId));

    /// <summary>
    /// A RubyException from persistent_id becomes null, so callers must handle a missing id.
    /// Otherwise the number is returned as decimal text.
    /// </summary>
    public string PersistentId {
        get {
            try {
                return ((long)RubyApi.rb_funcallv(Value, IdPersistentId)).ToString();
            }
            catch (RubyException) {
                return null;
            }
        }
    }
    
    /// <summary>
    /// Uses Model.Create because Entity.Create returns null for model objects.
    /// </summary>
    public IModel Model => RubyImpl.Sketchup.Model.Create(RubyApi.rb_funcallv(Value, IdModel));

    public bool IsDeleted => (bool)RubyApi.rb_funcallv(Value, "deleted?");

    public IAttributeDictionaries AttributeDictionaries => Create<IAttributeDictionaries>(RubyApi.rb_funcallv(Value, "attribute_dictionaries"));

    /// <summary>
    /// create is passed straight to the host. With false, a missing dictionary comes back as nil,
    /// and Create turns that into null.
    /// </summary>
    public IAttributeDictionary AttributeDictionary(string name, bool create = false) => Create<IAttributeDictionary>(
        RubyApi.rb_funcallv(Value, "attribute_dictionary", name, create)
    );

    /// <summary>
    /// Returns null when the parent is the model, because Create rejects ModelClass.
    /// </summary>
    public IEntity Parent => Create<IEntity>(RubyApi.rb_funcallv(Value, "parent"));

    /// <summary>
    /// AddObserver and RemoveObserver both get the Ruby-side observer from
    /// EntityObserver.GetRubyValue. A removal matches an earlier add only if that call returns the
    /// same Ruby object for the same managed observer.
    /// </summary>
    public void AddObserver(IEntityObserver observer) {
        RubyValue observerRuby = EntityObserver.GetRubyValue(observer);
        RubyApi.rb_funcallv(Value, "add_observer", observerRuby);
    }

    public void RemoveObserver(IEntityObserver observer) {
        RubyValue observerRuby = EntityObserver.GetRubyValue(observer);
        RubyApi.rb_funcallv(Value, "remove_observer", observerRuby);
    }

    /// <summary>
    /// Starts with the classes registered in the static constructor. It grows as GetFactoryForType
    /// caches the subclasses it resolves.
    /// </summary>
    private static readonly Dictionary<RubyValue, Func<RubyValue, IEntity>> Factories = new();
    private static readonly RubyValue                                       ModelClass;
    private static readonly RubyId                                          IdEntityId = "entityID";
    private static readonly RubyId                                          IdPersistentId = "persistent_id";
    private static readonly RubyId                                          IdModel = "model";

    /// <summary>
    /// The final cast throws InvalidCastException if the wrapper built for the value's class does
    /// not implement T; Create&lt;IFace&gt; on an Edge value is one example. The IsDeleted check is
    /// one more call into Ruby on every creation.
    /// </summary>
    public static T Create<T>(RubyValue value) where T : class, IEntity {
        if (value == RubyValue.Nil) {
            return null;
        }
        RubyValue valueRubyClass = value.GetRubyClass();
        if (valueRubyClass == ModelClass) {
            return null;
        }
        // Throws ArgumentException if no class in the value's chain has a factory.
        IEntity entity = GetFactoryForType(valueRubyClass)(value);
            
        if (entity.IsDeleted) {
            return null;
        }
        
        return (T)entity;
    }
    
    /// <summary>
    /// Always wraps the value as a ComponentInstance, whatever its Ruby class, without using the
    /// factory table. Nil, model and deleted values still give null.
    /// </summary>
    public static IComponentInstance CreateComponentInstance(RubyValue value) {
        if (value == RubyValue.Nil) {
            return null;
        }
        if (value.GetRubyClass() == ModelClass) {
            return null;
        }

        ComponentInstance entity = new ComponentInstance(value);
            
        if (entity.IsDeleted) {
            return null;
        }
        
        return entity;
    }
    
    /// <summary>
    /// Example trace: class C extends B, B extends Face, and only Face is registered. superClasses
    /// is [B, Face, Drawingelement, ..., Object] and FindIndex returns 1. The Face factory is then
    /// cached for both C and B.
    /// </summary>
    private static Func<RubyValue, IEntity> GetFactoryForType(RubyValue rubyClass) {
        if (!Factories.TryGetValue(rubyClass, out Func<RubyValue, IEntity> factory)) {
            // Look for base classes with a factory
            RubyValue[] superClasses = GetSuperClasses(rubyClass).ToArray();
            int superClassIndex = Array.FindIndex(superClasses, Factories.ContainsKey);
            if (superClassIndex < 0) {
                throw new ArgumentException("No entity factory for ruby class " + rubyClass);
            }
            // Found it, cache the answer and return it
            RubyValue bestFactoryClass = superClasses[superClassIndex];
            factory = Factories[bestFactoryClass];
            Factories[rubyClass] = factory;
            // Take(superClassIndex) covers only the classes nearer than the one found, so later
            // lookups of those classes hit the table directly.
            foreach (RubyValue cachedRubyClass in superClasses.Take(superClassIndex)) {
                Factories[cachedRubyClass] = factory;
            }
        }
        return factory;
    }

    /// <summary>
    /// Inserts the entity id before each "&gt;" in the base text, because Replace changes every
    /// occurrence. For a deleted entity, Id is never read.
    /// </summary>
    public override string ToString() => IsDeleted ? base.ToString() + " [DELETED]" : base.ToString().Replace(">", $" - {Id}>");
}
