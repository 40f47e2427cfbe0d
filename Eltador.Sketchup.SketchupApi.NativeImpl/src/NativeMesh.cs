/*
 * Turns one face into a triangle mesh through the native mesh helper and hands its data to the
 * renderer as float vectors and int indices. CreateNativeMesh builds the helper from a face
 * handle. Each getter then asks for a count and allocates an array of that size for the native
 * call to fill. Points, normals and texture coordinates are per vertex and share one order, so
 * index i in each refers to the same vertex, and the polygon array indexes into them.
 */
using System;
using System.Runtime.InteropServices;
using Eltador.ExtensionMethods;
using Eltador.Sketchup.SketchupApi.Geom;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.NativeImpl
{
    public partial class NativeMesh : IPolygonMesh
    {
        /// <summary>
        /// Native helper handle that every getter uses; set once in the constructor.
        /// </summary>
        private readonly MeshHelperRef _mesh;

        // AOT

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
        private static partial SUResult GetFrontStqCoords(MeshHelperRef meshRef, long len, [Out] dvec3[] stq, out long count);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUMeshHelperGetBackSTQCoords")]
        private static partial SUResult GetBackStqCoords(MeshHelperRef meshRef, long len, [Out] dvec3[] stq, out long count);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUMeshHelperGetNormals")]
        private static partial SUResult GetNormals(MeshHelperRef meshRef, long len, [Out] dvec3[] normals, out long count);

        private NativeMesh(MeshHelperRef mesh)
        {
            _mesh = mesh;
        }

        public vec3[] GetPoints()
        {
            GetNumVertices(_mesh, out var num);
            // Sized from the vertex count, so the native call fills exactly num entries of three
            // doubles each.
            var vertices = new dvec3[num];
            GetVertices(_mesh, num, vertices, out var _);
            // Narrowed from double to float for the renderer.
            return Array.ConvertAll(vertices, dVec => dVec.ToFloatVec3());
        }

        public int[] GetPolygons()
        {
            GetNumTriangles(_mesh, out long num);
            // Three indices per triangle: two triangles give six entries, each an index into the
            // GetPoints array.
            long[] indices = new long[num * 3];
            GetVertexIndices(_mesh, num * 3, indices, out var _);
            return Array.ConvertAll(indices, x => (int)x);
        }

        public vec3[] GetNormals()
        {
            GetNumVertices(_mesh, out var num);
            // Normals are per vertex, so this array matches GetPoints in length and order.
            var normals = new dvec3[num];
            GetNormals(_mesh, num, normals, out var _);
            return Array.ConvertAll(normals, dVec => dVec.ToFloatVec3());
        }

        public vec2[] GetUvs(bool front)
        {
            dvec3[] uvs = front ? GetFrontUvs() : GetBackUvs();
            // STQ coordinates are homogeneous, so dividing s and t by q gives the UV: (2, 4, 2)
            // becomes (1, 2). A q of zero yields infinite or NaN components.
            return Array.ConvertAll(uvs, vec => new vec2((float)(vec.x / vec.z), (float)(vec.y / vec.z)));
        }

        private dvec3[] GetFrontUvs()
        {
            GetNumVertices(_mesh, out var numVertices);
            var coords = new dvec3[numVertices];
            GetFrontStqCoords(_mesh, numVertices, coords, out var _);
            return coords;
        }

        private dvec3[] GetBackUvs()
        {
            GetNumVertices(_mesh, out var numVertices);
            var coords = new dvec3[numVertices];
            GetBackStqCoords(_mesh, numVertices, coords, out var _);
            return coords;
        }

        /// <summary>
        /// The mesh reads the geometry of the face this handle points to.
        /// </summary>
        public static NativeMesh CreateNativeMesh(NativeFace.FaceRef face)
        {
            Create(out var handle, face);
            return new NativeMesh(handle);
        }

        /// <summary>
        /// Wraps the raw native pointer so it cannot be mixed with other handle types.
        /// </summary>
        private readonly record struct MeshHelperRef(IntPtr Handle);
    }
}
