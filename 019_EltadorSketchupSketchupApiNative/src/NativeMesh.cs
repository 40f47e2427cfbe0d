/*
 * Turns a face into triangle data for rendering: a native mesh helper is created from the face
 * once, and each getter then asks the helper for a count, allocates a buffer of that size and lets
 * the native call fill it. Points, normals and both sets of texture coordinates are all sized by
 * the helper's vertex count, so they line up index for index, while the triangle list holds
 * indices into them. Double-precision results are narrowed to float vectors before they are
 * returned.
 */
using System.Runtime.InteropServices;
using Eltador.ExtensionMethods;
using Eltador.Sketchup.SketchupApi.Geom;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeMesh : IPolygonMesh
{
    private readonly MeshHelperRef _mesh;

    /// <summary>
    /// Private so that instances come only from CreateNativeMesh, which creates the helper handle
    /// before any getter can run.
    /// </summary>
    private NativeMesh(MeshHelperRef mesh)
    {
        _mesh = mesh;
    }

    public vec3[] GetPoints()
    {
        GetNumVertices(_mesh, out var count);

        var points = new dvec3[count];
        GetVertices(_mesh, count, points, out _);

        return Array.ConvertAll(points, GlmExtensionMethods.ToFloatVec3);
    }

    public int[] GetPolygons()
    {
        GetNumTriangles(_mesh, out var count);
        // There are three vertex indices per triangle, so two triangles fill a buffer of six.
        var indices = new long[count * 3];
        GetVertexIndices(_mesh, count * 3, indices, out _);

        // Native indices are 64-bit; each one is narrowed to int to match the interface.
        return Array.ConvertAll(indices, x => (int)x);
    }

    public vec3[] GetNormals()
    {
        GetNumVertices(_mesh, out var count);

        var normals = new dvec3[count];
        GetNormals(_mesh, count, normals, out _);

        return Array.ConvertAll(normals, GlmExtensionMethods.ToFloatVec3);
    }

    public vec2[] GetUvs(bool front)
    {
        var stq = front ? GetFrontUvs() : GetBackUvs();
        // STQ coordinates are homogeneous, so dividing s and t by q gives the texture position;
        // for example (2, 1, 2) becomes (1, 0.5).
        return Array.ConvertAll(stq, x => new vec2((float)(x.x / x.z), (float)(x.y / x.z)));
    }

    private dvec3[] GetFrontUvs()
    {
        GetNumVertices(_mesh, out var count);
        var stq = new dvec3[count];

        GetFrontStqCoords(_mesh, count, stq, out _);
        return stq;
    }

    private dvec3[] GetBackUvs()
    {
        GetNumVertices(_mesh, out var count);
        var stq = new dvec3[count];

        GetBackStqCoords(_mesh, count, stq, out _);
        return stq;
    }

    //
    // Native methods
    //
    public static NativeMesh CreateNativeMesh(NativeFace.FaceRef face)
    {
        Create(out var mesh, face);
        return new NativeMesh(mesh);
    }

    /// <summary>
    /// Holds only the native pointer, so it passes by value across the native boundary in the same
    /// shape as the helper reference.
    /// </summary>
    private readonly struct MeshHelperRef
    {
        public IntPtr Handle { get; init; }
    }

    #region Imports
    [LibraryImport("SketchUpAPI", EntryPoint = "SUMeshHelperCreate")]
    private static partial SUResult Create(out MeshHelperRef meshRef, NativeFace.FaceRef faceRef);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMeshHelperGetNumTriangles")]
    private static partial SUResult GetNumTriangles(MeshHelperRef meshRef, out long count);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMeshHelperGetNumVertices")]
    private static partial SUResult GetNumVertices(MeshHelperRef meshRef, out long count);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMeshHelperGetVertexIndices")]
    private static partial SUResult GetVertexIndices(MeshHelperRef meshRef, long len, [Out] long[] indices, out long count);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMeshHelperGetVertices")]
    private static partial SUResult GetVertices(MeshHelperRef meshRef, long len, [Out] dvec3[] vertices, out long count);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMeshHelperGetFrontSTQCoords")]
    private static partial SUResult
        GetFrontStqCoords(MeshHelperRef meshRef, long len, [Out] dvec3[] stq, out long count);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMeshHelperGetBackSTQCoords")]
    private static partial SUResult GetBackStqCoords(MeshHelperRef meshRef, long len, [Out] dvec3[] stq, out long count);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUMeshHelperGetNormals")]
    private static partial SUResult GetNormals(MeshHelperRef meshRef, long len, [Out] dvec3[] normals, out long count);
    #endregion
}
