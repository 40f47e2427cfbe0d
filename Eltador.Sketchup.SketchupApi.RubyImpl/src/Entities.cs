/*
 * Wraps a Ruby entities collection. Every operation is a Ruby method call on the wrapped value:
 * managed arguments are converted to Ruby values first, and results are wrapped through
 * Entity.Create. Observers are handed to Ruby as the object that EntitiesObserver.GetRubyValue
 * returns for them.
 */
namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

using global::Eltador.Ruby;
using global::Eltador.Sketchup.SketchupApi.RubyImpl.Geom;
using global::Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;
using System.Linq;
using System.Runtime.CompilerServices;
using Point3D = global::Eltador.Sketchup.SketchupApi.RubyImpl.Geom.Point3D;
using PolygonMesh = global::Eltador.Sketchup.SketchupApi.RubyImpl.Geom.PolygonMesh;
using Transformation = global::Eltador.Sketchup.SketchupApi.RubyImpl.Geom.Transformation;

internal class Entities : RubyInstance, IEntities
{
    private static readonly RubyId IdToArray = (RubyId)"to_a";

    public Entities(RubyValue value) : base(value)
    {
    }

    public IEntity?[] ToArray()
    {
        // Members that Create cannot wrap are dropped, so the array can be shorter than the Ruby
        // collection.
        return ((RubyValue[])RubyApi.rb_funcallv(Value, IdToArray))
            .Select(Entity.Create<IEntity>)
            .Where(v => v is not null).ToArray()!;
    }

    public void AddObserver(IEntitiesObserver observer)
    {
        var observerValue = EntitiesObserver.GetRubyValue(observer);
        RubyApi.rb_funcallv(this.Value, (RubyId)"add_observer", observerValue);
    }

    public void RemoveObserver(IEntitiesObserver observer)
    {
        RubyValue observerValue = EntitiesObserver.GetRubyValue(observer);
        RubyApi.rb_funcallv(this.Value, (RubyId)"remove_observer", observerValue);
    }

    public void ClearAndAddFaces(dvec3[] points, int[] triangleIndices)
    {
        var value = this.Value;
        // clear! runs first, so all existing contents are erased before the faces built by
        // PolygonMesh.ToRuby are added.
        RubyApi.rb_funcallv(value, (RubyId)"clear!");
        RubyApi.rb_funcallv(value, (RubyId)"add_faces_from_mesh", PolygonMesh.ToRuby(points, triangleIndices));
    }

    public void AddBoundingBoxEdges(dvec3 min, dvec3 max)
    {
        RubyValue CreatePoint(bool useMaxX, bool useMaxY, bool useMaxZ)
        {
            var point = new dvec3
            {
                x = useMaxX ? max.x : min.x,
                y = useMaxY ? max.y : min.y,
                z = useMaxZ ? max.z : min.z
            };
            return Point3D.ToRuby(point);
        }

        // Each j from 0 to 7 picks a box corner: bits 0, 1 and 2 choose max over min for x, y and
        // z. From that corner, one line is drawn along every axis whose bit is clear, to the
        // corner where that bit is set, so each of the 12 edges is added once. For example, j = 0
        // draws three lines from min, and j = 7 draws none.
        for (var j = 0; j < 8; j++)
        {
            var atMaxX = (j & 1) != 0;
            var atMaxY = (j & 2) != 0;
            var atMaxZ = (j & 4) != 0;
            var corner = CreatePoint(atMaxX, atMaxY, atMaxZ);
            if (!atMaxX)
            {
                var neighbour = CreatePoint(useMaxX: true, atMaxY, atMaxZ);
                RubyApi.rb_funcallv(this.Value, (RubyId)"add_line", corner, neighbour);
            }

            if (!atMaxY)
            {
                var neighbour = CreatePoint(atMaxX, useMaxY: true, atMaxZ);
                RubyApi.rb_funcallv(this.Value, (RubyId)"add_line", corner, neighbour);
            }

            if (!atMaxZ)
            {
                var neighbour = CreatePoint(atMaxX, atMaxY, useMaxZ: true);
                RubyApi.rb_funcallv(this.Value, (RubyId)"add_line", corner, neighbour);
            }
        }
    }

    public IComponentInstance AddInstance(IComponentDefinition definition, dmat4 transformation)
    {
        // The definition must be a RubyInstance; any other IComponentDefinition implementation
        // throws InvalidCastException at this cast.
        var definitionValue = ((RubyInstance)definition).Value;
        var transformationValue = Transformation.ToRuby(transformation);
        return Entity.Create<IComponentInstance>(RubyApi.rb_funcallv(Value, (RubyId)"add_instance", definitionValue, transformationValue));
    }

    public void EraseEntities(params IEntity[] entities)
    {
        var value = this.Value;
        var array = entities.Select(entity => ((RubyInstance)entity).Value).ToArray();
        RubyApi.rb_funcallv(value, (RubyId)"erase_entities", array);
    }

    public IEntitiesHost Parent
    {
        get
        {
            var model = RubyApi.rb_funcallv(Value, (RubyId)"model");
            var parent = RubyApi.rb_funcallv(Value, (RubyId)"parent");
            // When the parent is the model itself, the collection is top level and a Model wrapper
            // is returned; otherwise the parent is wrapped as a component definition.
            if (parent == model)
            {
                return new Model(model);
            }

            return Entity.Create<IComponentDefinition>(parent)!;
        }
    }
}
