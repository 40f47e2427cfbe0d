/*
 * Wraps a host face as a drawing element. It exposes the back material, a polygon mesh, the normal
 * as a dvec3, and the neighbouring faces found through the face's edges.
 */
using System.Collections.Generic;
using System.Linq;
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.Geom;
using Eltador.Sketchup.SketchupApi.RubyImpl.Geom;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;
using GlmSharp;

internal class Face : DrawingElement, IFace {
    public Face(RubyValue value) : base(value) {
    }

    public IMaterial BackMaterial => Entity.Create<IMaterial>(RubyApi.rb_funcallv(Value, IdBackMaterial));

    public IPolygonMesh Mesh(PolygonMeshFlags flags)
        => new PolygonMesh(RubyApi.rb_funcallv(Value, IdMesh, (int)flags));

    /// <summary>
    /// Gathers every face on every edge of this face. The HashSet merges a neighbour that shares
    /// several edges, and deleted faces come back null and are skipped. This face appears once for
    /// each of its own edges, so Remove(this) relies on wrappers of the same Ruby value comparing
    /// equal.
    /// </summary>
    public IFace[] AdjacentFaces() {
        HashSet<IFace> faces = new();
        RubyValue[] edges = (RubyValue[])RubyApi.rb_funcallv(Value, "edges");
        foreach (RubyValue adjacentFace in edges.SelectMany(edge => (RubyValue[])RubyApi.rb_funcallv(edge, "faces"))) {
            IFace face = Entity.Create<IFace>(adjacentFace);
            if (face != null) {
                faces.Add(face);
            }
        }
        faces.Remove(this);
        return faces.ToArray();
    }

    public dvec3 Normal => Point3D.ToDvec(RubyApi.rb_funcallv(Value, "normal"));

    private static readonly RubyId IdMesh = "mesh";
    private static readonly RubyId IdBackMaterial = "back_material";
}
