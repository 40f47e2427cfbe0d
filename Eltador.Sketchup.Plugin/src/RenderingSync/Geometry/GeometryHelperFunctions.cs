/*
 * Produces a copy of an exported face moved into another coordinate frame by a 4×4 double matrix,
 * fixing triangle winding when the matrix mirrors.
 */
using GlmSharp;
using Eltador.Cad.ExportedWorld;
using System;
using Eltador.ExtensionMethods;

namespace Eltador.Sketchup.Plugin.RenderingSync.Geometry
{
    public static class GeometryHelperFunctions
    {
        public static ExportedFace CreateTransformed(this ExportedFace face, dmat4 transformation)
        {
            // Points use w = 1 so translation applies, while normals below use w = 0 so
            // translation is ignored; the math runs in double and is narrowed back to float.
            var points = Array.ConvertAll(face.Points, p => (vec3)(transformation * new dvec4((dvec3)p, 1)).xyz);
            var normals = face.Normals is null ? null : Array.ConvertAll(face.Normals, n => (vec3)(transformation * new dvec4((dvec3)n, 0)).xyz);

            // Swaps the second and third index of each triangle, e.g. 4, 5, 6 becomes 4, 6, 5, so
            // faces keep their front side after a mirror reverses orientation.
            int[] RevertFaceWindingOrder(int[] indices)
            {
                var newIndices = new int[indices.Length];
                for (var i = 2; i < indices.Length; i += 3)
                {
                    newIndices[i - 2] = indices[i - 2];
                    newIndices[i - 1] = indices[i];
                    newIndices[i] = indices[i - 1];
                }
                return newIndices;
            }

            var triangleIndices = transformation.IsMirrored() ? RevertFaceWindingOrder(face.TriangleIndices) : face.TriangleIndices;

            // with keeps every other property of the original face.
            return face with
            {
                Points = points,
                Normals = normals,
                TriangleIndices = triangleIndices
            };
        }
    }
}
