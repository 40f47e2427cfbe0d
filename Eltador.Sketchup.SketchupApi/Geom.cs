/*
 * Geometry read from the host: a face's triangle mesh as flat arrays.
 */
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.Geom;

public interface IPolygonMesh
{
    vec3[] GetPoints();
    int[] GetPolygons();
    vec3[] GetNormals();
    vec2[] GetUvs(bool front);
}
