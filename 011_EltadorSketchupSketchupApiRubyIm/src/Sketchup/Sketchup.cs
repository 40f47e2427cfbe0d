/*
 * Wraps the modelling application's scripting objects as plug-in interfaces, reading their state
 * by calling scripting methods on the wrapped RubyValue. Entity.Create is the hub: it looks up a
 * wrapper factory by the object's scripting class, and most collections, parents and observer
 * callbacks route through it. For an unregistered subclass it walks up the superclass chain and
 * caches the answer. The observer classes are native callbacks: each one finds the managed
 * observer behind the scripting object, wraps the arguments and forwards the event. Entities also
 * writes geometry back, turning GlmSharp vectors and matrices into scripting points, meshes and
 * transformations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup
{
    internal static class DefinitionsObserver
    {
        private static readonly RubyValue ThisClass;

        /// <summary>
        /// Skips a definition that is already deleted, so the observer only ever receives live
        /// definitions.
        /// </summary>
        [UnmanagedCallersOnly]
        private static RubyValue OnComponentAdded(RubyValue self, RubyValue definitions, RubyValue definition)
        {
            // An exception must not escape an UnmanagedCallersOnly method, because .NET ends the
            // process. So every callback turns failures into the result of
            // RubyApi.RecoverFromException.
            try
            {
                var me = Allocator<IDefinitionsObserver>.Get(self);
                var definitionObject = new ComponentDefinition(definition);
                if (!definitionObject.IsDeleted)
                    me.OnComponentAdded(definitionObject);
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                return RubyApi.RecoverFromException(ex);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnComponentRemoved(RubyValue self, RubyValue definitions, RubyValue definition)
        {
            try
            {
                var me = Allocator<IDefinitionsObserver>.Get(self);
                // The removed definition is not passed on, so the observer gets only the fact of a
                // removal.
                me.OnComponentRemoved();
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                return RubyApi.RecoverFromException(ex);
            }
        }

        /// <summary>
        /// Hands ptr back to Allocator&lt;IDefinitionsObserver&gt;, releasing the observer it was
        /// tied to.
        /// </summary>
        [UnmanagedCallersOnly]
        internal static void Free(IntPtr ptr)
        {
            Allocator<IDefinitionsObserver>.Free(ptr);
        }
    }

    internal class DrawingElement : Entity, IDrawingElement
    {
        private static readonly RubyId IdVisible = "visible?";
        private static readonly RubyId IdLayer = "layer";
        private static readonly RubyId IdMaterial = "material";
        private static readonly RubyId IdParent = "parent";
        private static readonly RubyId IdModel = "model";

        public DrawingElement(RubyValue value) : base(value)
        {
        }

        /// <summary>
        /// Each property makes a fresh scripting call, so values are never cached and always
        /// reflect the model as it is now.
        /// </summary>
        public bool IsVisible => (bool)RubyApi.rb_funcallv(Value, IdVisible);

        /// <summary>
        /// An element is top level when its parent is the model itself rather than a component
        /// definition.
        /// </summary>
        public bool IsTopLevel => RubyApi.rb_funcallv(Value, IdParent) == RubyApi.rb_funcallv(Value, IdModel);

        public ILayer Layer => new Layer(RubyApi.rb_funcallv(Value, IdLayer));

        public IMaterial Material => RubyImpl.Sketchup.Material.CreateMaterial(RubyApi.rb_funcallv(Value, IdMaterial));

        /// <summary>
        /// Returns the bounding box corners as (min, max), each converted from a scripting point by
        /// Point3D.ToDvec.
        /// </summary>
        public Tuple<GlmSharp.dvec3, GlmSharp.dvec3> Bounds
        {
            get
            {
                RubyValue bounds = RubyApi.rb_funcallv(Value, "bounds");
                GlmSharp.dvec3 min = Geom.Point3D.ToDvec(RubyApi.rb_funcallv(bounds, "min"));
                GlmSharp.dvec3 max = Geom.Point3D.ToDvec(RubyApi.rb_funcallv(bounds, "max"));
                return new Tuple<GlmSharp.dvec3, GlmSharp.dvec3>(min, max);
            }
        }

        /// <summary>
        /// Wraps the entities collection of this element's parent, i.e. the collection the element
        /// sits in.
        /// </summary>
        public IEntities Host => new Entities(RubyApi.rb_funcallv(RubyApi.rb_funcallv(Value, IdParent), "entities"));
    }

    internal class Edge : DrawingElement, IEdge
    {
        public Edge(RubyValue value) : base(value)
        {
        }

        /// <summary>
        /// The Ruby array is cast to RubyValue[], and each item is wrapped directly as Face without
        /// going through Entity.Create.
        /// </summary>
        public IFace[] AdjacentFaces() => Array.ConvertAll((RubyValue[])RubyApi.rb_funcallv(Value, "faces"),
            x => new Face(x));
    }

    internal class Entities : RubyInstance, IEntities
    {
        private static readonly RubyId IdToArray = "to_a";

        public Entities(RubyValue value) : base(value)
        {
        }

        /// <summary>
        /// Each item goes through Entity.Create, so it receives the most specific registered
        /// wrapper for its scripting class.
        /// </summary>
        public IEntity[] ToArray() =>
            Array.ConvertAll((RubyValue[])RubyApi.rb_funcallv(Value, IdToArray),
                Entity.Create);

        public void AddObserver(IEntitiesObserver observer)
        {
            RubyValue rubyObserver = EntitiesObserver.GetRubyValue(observer);
            RubyApi.rb_funcallv(Value, "add_observer", rubyObserver);
        }

        public void RemoveObserver(IEntitiesObserver observer)
        {
            RubyValue rubyObserver = EntitiesObserver.GetRubyValue(observer);
            RubyApi.rb_funcallv(Value, "remove_observer", rubyObserver);
        }

        /// <summary>
        /// The collection is cleared first, so the mesh built from points and triangleIndices
        /// replaces everything it held.
        /// </summary>
        public void ClearAndAddFaces(GlmSharp.dvec3[] points, int[] triangleIndices)
        {
            RubyApi.rb_funcallv(Value, "clear!");
            RubyApi.rb_funcallv(Value, "add_faces_from_mesh",
                Geom.PolygonMesh.ToRuby(points, triangleIndices));
        }

        /// <summary>
        /// Every box corner is reached by a 3-bit index: bit 0 picks max X, bit 1 max Y, bit 2 max
        /// Z.
        /// </summary>
        public void AddBoundingBoxEdges(GlmSharp.dvec3 min, GlmSharp.dvec3 max)
        {
            RubyValue CreatePoint(bool useMaxX, bool useMaxY, bool useMaxZ)
            {
                var xyz = new GlmSharp.dvec3(useMaxX ? max.x : min.x, useMaxY ? max.y : min.y, useMaxZ ? max.z : min.z);
                return Geom.Point3D.ToRuby(xyz);
            }

            // Create the 12 edges of a box that connect the 8 vertices (8 corners)
            for (var i = 0; i < 8; ++i)
            {
                var useMaxX = (i & 1) != 0;
                var useMaxY = (i & 2) != 0;
                var useMaxZ = (i & 4) != 0;

                RubyValue origin = CreatePoint(useMaxX, useMaxY, useMaxZ);
                // A line is drawn only from a corner lying at min on that axis, toward max. Each
                // axis then gets exactly 4 edges, 12 in all, none twice. For example, i = 0 draws
                // 3 edges, i = 3 (max X, max Y, min Z) draws only the Z edge, and i = 7 draws
                // none.
                if (!useMaxX)
                {
                    RubyValue end = CreatePoint(true, useMaxY, useMaxZ);
                    RubyApi.rb_funcallv(Value, "add_line", origin, end);
                }

                if (!useMaxY)
                {
                    RubyValue end = CreatePoint(useMaxX, true, useMaxZ);
                    RubyApi.rb_funcallv(Value, "add_line", origin, end);
                }

                if (!useMaxZ)
                {
                    RubyValue end = CreatePoint(useMaxX, useMaxY, true);
                    RubyApi.rb_funcallv(Value, "add_line", origin, end);
                }
            }
        }

        /// <summary>
        /// definition must be a RubyInstance from this layer; any other IComponentDefinition makes
        /// the cast throw InvalidCastException.
        /// </summary>
        public IComponentInstance AddInstance(IComponentDefinition definition, GlmSharp.dmat4 transformation)
        {
            RubyValue rubyDefinition = ((RubyInstance)definition).Value;
            RubyValue rubyTransform = Geom.Transformation.ToRuby(transformation);
            RubyValue result = RubyApi.rb_funcallv(Value, "add_instance", rubyDefinition, rubyTransform);
            return new ComponentInstance(result);
        }

        /// <summary>
        /// Every entity must be a RubyInstance wrapper. All of them are erased in one scripting
        /// call, and an empty params list passes an empty array.
        /// </summary>
        public void EraseEntities(params IEntity[] entities)
        {
            RubyValue[] rubyEntities = Array.ConvertAll(entities, entity => ((RubyInstance)entity).Value);
            RubyApi.rb_funcallv(Value, "erase_entities", rubyEntities);
        }

        /// <summary>
        /// The parent is the Model when it is the model object itself; any other parent is wrapped
        /// as a ComponentDefinition.
        /// </summary>
        public IEntitiesHost Parent
        {
            get
            {
                RubyValue model = RubyApi.rb_funcallv(Value, "model");
                RubyValue parent = RubyApi.rb_funcallv(Value, "parent");
                if (parent == model)
                    return new Model(model);
                return new ComponentDefinition(parent);
            }
        }
    }

    internal static class EntitiesObserver
    {
        private static readonly RubyValue ThisClass;

        /// <summary>
        /// Each callback rebuilds fresh Entities and Entity wrappers around the scripting arguments
        /// before forwarding them.
        /// </summary>
        [UnmanagedCallersOnly]
        private static RubyValue OnElementAdded(RubyValue self, RubyValue entities, RubyValue entity)
        {
            try
            {
                var me = Allocator<IEntitiesObserver>.Get(self);
                me.OnElementAdded(new Entities(entities), Entity.Create(entity));
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                return RubyApi.RecoverFromException(ex);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnElementModified(RubyValue self, RubyValue entities, RubyValue entity)
        {
            try
            {
                var me = Allocator<IEntitiesObserver>.Get(self);
                if (Entity.Create(entity) is IEntity element)
                    me.OnElementModified(new Entities(entities), element);
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                return RubyApi.RecoverFromException(ex);
            }
        }

        /// <summary>
        /// Removal delivers only an integer entity id, not the entity, so it is forwarded as an
        /// EntityId.
        /// </summary>
        [UnmanagedCallersOnly]
        private static RubyValue OnElementRemoved(RubyValue self, RubyValue entities, RubyValue entityId)
        {
            try
            {
                var me = Allocator<IEntitiesObserver>.Get(self);
                me.OnElementRemoved(new Entities(entities), new EntityId((int)entityId));
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                return RubyApi.RecoverFromException(ex);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnEraseEntities(RubyValue self, RubyValue entities)
        {
            try
            {
                var me = Allocator<IEntitiesObserver>.Get(self);
                me.OnEraseEntities(new Entities(entities));
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                return RubyApi.RecoverFromException(ex);
            }
        }

        [UnmanagedCallersOnly]
        internal static void Free(IntPtr ptr)
        {
            Allocator<IEntitiesObserver>.Free(ptr);
        }
    }

    internal static class EntityObserver
    {
        private static readonly RubyValue ThisClass;

        [UnmanagedCallersOnly]
        private static RubyValue OnChangeEntity(RubyValue self, RubyValue entity)
        {
            try
            {
                var me = Allocator<IEntityObserver>.Get(self);
                me.OnChangeEntity(Entity.Create(entity));
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                return RubyApi.RecoverFromException(ex);
            }
        }

        [UnmanagedCallersOnly]
        private static RubyValue OnEraseEntity(RubyValue self, RubyValue entity)
        {
            try
            {
                var me = Allocator<IEntityObserver>.Get(self);
                me.OnEraseEntity(Entity.Create(entity));
                return RubyValue.Nil;
            }
            catch (Exception ex)
            {
                return RubyApi.RecoverFromException(ex);
            }
        }

        [UnmanagedCallersOnly]
        internal static void Free(IntPtr ptr)
        {
            Allocator<IEntityObserver>.Free(ptr);
        }
    }

    internal class Entity : RubyInstance, IEntity
    {
        private static readonly RubyId IdEntityId = "entityID";
        private static readonly RubyId IdPersistentId = "persistent_id";
        private static readonly RubyId IdModel = "model";

        public Entity(RubyValue value) : base(value)
        {
        }

        /// <summary>
        /// The scripting entityID is cast to int and wrapped as EntityId.
        /// </summary>
        public EntityId Id => new EntityId((int)RubyApi.rb_funcallv(Value, IdEntityId));

        /// <summary>
        /// Formats the long persistent id as a decimal string, or returns null when the call
        /// raises.
        /// </summary>
        public string PersistentId
        {
            get
            {
                try
                {
                    long result = (long)RubyApi.rb_funcallv(Value, IdPersistentId);
                    return result.ToString();
                }
                catch (RubyException)
                {
                    // The object is not initialized properly (it's deleted);
                    return null;
                }
            }
        }

        public IModel Model => RubyImpl.Sketchup.Model.Create(RubyApi.rb_funcallv(Value, IdModel));

        public bool IsDeleted => (bool)RubyApi.rb_funcallv(Value, "deleted?");

        /// <summary>
        /// Both lookups return null when the scripting call answers nil, rather than wrapping nil.
        /// For AttributeDictionary, create is passed through unchanged.
        /// </summary>
        public IAttributeDictionaries AttributeDictionaries
        {
            get
            {
                RubyValue result = RubyApi.rb_funcallv(Value, "attribute_dictionaries");
                if (result == RubyValue.Nil)
                    return null;
                return new AttributeDictionaries(result);
            }
        }

        public IAttributeDictionary AttributeDictionary(string name, bool create)
        {
            RubyValue result = RubyApi.rb_funcallv(Value, "attribute_dictionary", name, create);
            if (result == RubyValue.Nil)
                return null;
            return new AttributeDictionary(result);
        }

        /// <summary>
        /// Parent goes through Create, which maps the Model class to null, so a top-level entity
        /// reports a null Parent.
        /// </summary>
        public IEntity Parent => Create(RubyApi.rb_funcallv(Value, "parent"));

        public void AddObserver(IEntityObserver observer)
        {
            RubyValue rubyObserver = EntityObserver.GetRubyValue(observer);
            RubyApi.rb_funcallv(Value, "add_observer", rubyObserver);
        }

        public void RemoveObserver(IEntityObserver observer)
        {
            RubyValue rubyObserver = EntityObserver.GetRubyValue(observer);
            RubyApi.rb_funcallv(Value, "remove_observer", rubyObserver);
        }

        /// <summary>
        /// Creating instances which inherit from Sketchup::Entity. Make sure that all types have
        /// an entry! The methods in <see cref="IEntity"/> are only available for Sketchup::Entity.
        /// </summary>
        public static IEntity Create(RubyValue value)
        {
            // nil and the Model class both yield null, so callers must treat a null result as no
            // entity.
            if (value == RubyValue.Nil)
                return null;

            RubyValue rubyClass = value.GetRubyClass();
            if (rubyClass == ModelClass)
                return null;

            var factory = GetFactoryForType(rubyClass);
            return factory(value);
        }

        /// <summary>
        /// Static field initializers run before the static constructor, so ModelClass and Factories
        /// exist by the time Create is first called.
        /// </summary>
        private static readonly RubyValue ModelClass = RubyApi.rb_const_get(Sketchup.SketchupModule, "Model");

        /// <summary>
        /// Yields each superclass in order, up to and including Object, but never the starting
        /// class. Starting at Object yields nothing.
        /// </summary>
        private static IEnumerable<RubyValue> GetSuperClasses(RubyValue rubyClass)
        {
            while (rubyClass != RubyApi.Object)
            {
                rubyClass = RubyApi.rb_class_get_superclass(rubyClass);
                yield return rubyClass;
            }
        }

        /// <summary>
        /// Holds the registered factories and, over time, cached entries for subclasses resolved by
        /// GetFactoryForType.
        /// </summary>
        private static readonly Dictionary<RubyValue, Func<RubyValue, IEntity>> Factories = new Dictionary<RubyValue, Func<RubyValue, IEntity>>();

        /// <summary>
        /// Only the scripting classes listed here have their own wrapper; any other class resolves
        /// to its nearest registered ancestor.
        /// </summary>
        static Entity()
        {
            Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Entity")] = value => new Entity(value);
            Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Drawingelement")] = value => new DrawingElement(value);
            Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Material")] = Material.CreateMaterial;
            Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Face")] = value => new Face(value);
            Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Edge")] = value => new Edge(value);
            Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Group")] = value => new Group(value);
            Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Image")] = value => new Image(value);
            Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "ComponentInstance")] = value => new ComponentInstance(value);
            Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "ComponentDefinition")] = value => new ComponentDefinition(value);
            Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Behavior")] = value => new Behavior(value);
            Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "AttributeDictionaries")] = value => new AttributeDictionaries(value);
            Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "AttributeDictionary")] = value => new AttributeDictionary(value);
            Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Layer")] = value => new Layer(value);
            Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Page")] = value => new Page(value);
            Factories[RubyApi.rb_const_get(Sketchup.SketchupModule, "Texture")] = value => new Texture(value);
        }

        /// <summary>
        /// Finds the factory for a ruby class, and looks up its super classes if there is no entry yet.
        /// </summary>
        private static Func<RubyValue, IEntity> GetFactoryForType(RubyValue rubyClass)
        {
            if (Factories.TryGetValue(rubyClass, out Func<RubyValue, IEntity> result)) 
                return result;

            // Example: a class X with superclasses [A, B, Object] and only B registered gives
            // index 1. X gets B's factory, and so does A via the loop below.
            var superClasses = GetSuperClasses(rubyClass).ToArray();
            int index = Array.FindIndex(superClasses, Factories.ContainsKey);
            // Throws when no ancestor up to Object is registered, so Create never returns a
            // wrapper for such a class.
            if (index < 0)
                throw new ArgumentException("No entity factory for ruby class " + rubyClass);

            RubyValue matchingSuperClass = superClasses[index];
            result = Factories[matchingSuperClass];

            // Caching the class itself turns its next lookup into a single dictionary hit.
            Factories[rubyClass] = result;
            // Add all classes that are between the class and its first super class that has an entry,
            // as they will have the same type as its first entry on a request.
            foreach (RubyValue rubySuperClass in superClasses.Take(index))
            {
                Factories[rubySuperClass] = result;
            }

            return result;
        }

        public override string ToString()
        {
            // Deletion is checked first, so a deleted entity is never asked for its Id.
            if (IsDeleted)
                return base.ToString() + " [DELETED]";
            else
                return base.ToString().Replace(">", $" - {Id}>");
        }
    }

    internal class Face : DrawingElement, IFace
    {
        private static readonly RubyId IdMesh = "mesh";
        private static readonly RubyId IdBackMaterial = "back_material";

        public Face(RubyValue value) : base(value)
        {
        }

        public IMaterial BackMaterial => RubyImpl.Sketchup.Material.CreateMaterial(RubyApi.rb_funcallv(Value, IdBackMaterial));

        /// <summary>
        /// The flags enum is passed to the scripting mesh call as an int.
        /// </summary>
        public SketchupApi.Geom.IPolygonMesh Mesh(PolygonMeshFlags flags)
        {
            var result = RubyApi.rb_funcallv(Value, IdMesh, (RubyValue)(int)flags);
            return new Geom.PolygonMesh(result);
        }

        /// <summary>
        /// Collects the faces on each of this face's edges. Neighbours sharing several edges, and
        /// this face itself, appear more than once. The set and Remove(this) drop them only if
        /// wrappers of the same scripting object compare equal.
        /// </summary>
        public IFace[] AdjacentFaces()
        {
            HashSet<IFace> result = [];
            foreach (RubyValue edge in (RubyValue[])RubyApi.rb_funcallv(Value, "edges"))
            {
                foreach (RubyValue face in (RubyValue[])RubyApi.rb_funcallv(edge, "faces"))
                {
                    result.Add(new Face(face));
                }
            }
            result.Remove(this);
            return result.ToArray();
        }

        /// <summary>
        /// The scripting normal vector is converted with Point3D.ToDvec.
        /// </summary>
        public GlmSharp.dvec3 Normal => Geom.Point3D.ToDvec(RubyApi.rb_funcallv(Value, "normal"));
    }
}
