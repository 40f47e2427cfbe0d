/*
 * Wraps a Geom::PolygonMesh and reads its points, polygon indices, normals and UVs into flat
 * managed arrays, and builds new meshes from vertex and triangle arrays. The static constructor
 * evaluates helper Ruby methods that flatten each mesh collection into one numeric array, so every
 * read crosses into Ruby once. Each getter then slices that array into vectors in steps of three
 * values.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Geom;
using GlmSharp;
using System;
using System.Collections.Generic;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Geom;

internal class PolygonMesh : RubyInstance, IPolygonMesh
{
    private static readonly RubyId IdPoints;

    private static readonly RubyId IdPolygons;

    private static readonly RubyId IdNormals;

    private static readonly RubyId IdUvs;

    private static readonly RubyId IdAddPoint;

    private static readonly RubyId IdAddPolygon;

    private static readonly RubyValue PolygonMeshClass;

    private static readonly RubyValue ThisClass;

    static PolygonMesh()
    {
        IdPoints = new RubyId("point_values");
        IdPolygons = new RubyId("polygon_values");
        IdNormals = new RubyId("normal_values");
        IdUvs = new RubyId("uv_values");
        IdAddPoint = new RubyId("add_point");
        IdAddPolygon = new RubyId("add_polygon");

        ThisClass = RubyApi.rb_const_get(RubyApi.rb_const_get(
                                             RubyApi.Object, new RubyId("Geom")), new RubyId("PolygonMesh"));

        // Hint compression of 3d data to arrays for one-time conversion instead of computing and converting single
        // values again and again
        const string rubyHack =
            @"
module Eltador
	class PolygonMesh
		def self.point_values(mesh)
			mesh.points.flat_map { |p| p.to_a }
		end
		def self.polygon_values(mesh)
			mesh.polygons.flat_map { |p| p }
		end
		def self.normal_values(mesh)
		    (0...mesh.count_points).flat_map { |i| mesh.normal_at(i + 1).to_a }
		end
		def self.uv_values(mesh, front)
			mesh.uvs(front).flat_map { |p| p.to_a }
		end
	end
end
";
        // Defines Eltador::PolygonMesh with the flattening helpers; the lookup below depends on
        // this evaluation having run first.
        RubyApi.rb_eval_string(rubyHack);

        // rb_define_module returns the existing Eltador module, from which the class just
        // evaluated is fetched as the receiver for the helpers.
        PolygonMeshClass = RubyApi.rb_const_get(RubyApi.rb_define_module("Eltador"), new RubyId("PolygonMesh"));
    }

    public PolygonMesh(RubyValue value) : base(value)
    {
    }

    public vec3[] GetPoints()
    {
        var data = (RubyValue[])RubyApi.rb_funcallv(PolygonMeshClass, IdPoints, Value);
        // Integer division drops any trailing values that do not form a full triple.
        var count = data.Length / 3;
        var points = new vec3[count];
        for (var i = 0; i < count; i++)
        {
            // Values are read as doubles and narrowed to float precision by the vec3 conversion.
            points[i] = (vec3)new dvec3((double)data[3 * i], (double)data[3 * i + 1], (double)data[3 * i + 2]);
        }
        return points;
    }

    public int[] GetPolygons()
    {
        var indices = (RubyValue[])RubyApi.rb_funcallv(PolygonMeshClass, IdPolygons, Value);
        // Ruby indices are 1-based and may be negative, so the sign is dropped and one is
        // subtracted; -3 and 3 both become 2.
        return Array.ConvertAll(indices, index => Math.Abs((int)index) - 1);
    }

    public vec3[] GetNormals()
    {
        // The helper calls normal_at with i + 1 because mesh points are numbered from 1, which
        // gives one normal per point in point order.
        var data = (RubyValue[])RubyApi.rb_funcallv(PolygonMeshClass, IdNormals, Value);
        var count = data.Length / 3;
        var normals = new vec3[count];
        for (var i = 0; i < count; i++)
        {
            normals[i] = (vec3)new dvec3((double)data[3 * i], (double)data[3 * i + 1], (double)data[3 * i + 2]);
        }
        return normals;
    }

    public vec2[] GetUvs(bool front)
    {
        // Each UV comes back as three values, and x and y are divided by the third; (2, 4, 2)
        // becomes (1, 2), and a third value of 0 gives infinity or NaN.
        var data = (RubyValue[])RubyApi.rb_funcallv(PolygonMeshClass, IdUvs, Value, front);
        var count = data.Length / 3;
        var uvs = new vec2[count];
        for (var i = 0; i < count; i++)
        {
            var z = (double)data[3 * i + 2];
            uvs[i] = (vec2)new dvec2((double)data[3 * i] / z, (double)data[3 * i + 1] / z);
        }
        return uvs;
    }

    public static RubyValue ToRuby(dvec3[] vertices, int[] triangleIndices)
    {
        if (triangleIndices.Length % 3 != 0)
        {
            throw new ArgumentException("must contain 3n indices", nameof(triangleIndices));
        }
        // The mesh is created with room for all vertices and for one polygon per index triple.
        var result = RubyApi.rb_funcallv(ThisClass, new RubyId("new"), vertices.Length,
                                         triangleIndices.Length / 3);
        // Maps each managed vertex index to the value add_point returned, so triangles are linked
        // to the points the mesh actually stored.
        var pointIndices = new Dictionary<int, RubyValue>();
        for (var index = 0; index < vertices.Length; index++)
        {
            var point = vertices[index];
            var vertex = RubyApi.rb_funcallv(result, IdAddPoint, Point3D.ToRuby(point));
            pointIndices.Add(index, vertex);
        }
        // An index with no vertex throws KeyNotFoundException after all points, and any earlier
        // triangles, have already been added.
        for (var index = 0; index < triangleIndices.Length; index += 3)
        {
            var vertex1 = pointIndices[triangleIndices[index]];
            var vertex2 = pointIndices[triangleIndices[index + 1]];
            var vertex3 = pointIndices[triangleIndices[index + 2]];
            RubyApi.rb_funcallv(result, IdAddPolygon, vertex1, vertex2, vertex3);
        }

        return result;
    }
}
