/*
 * Builds triangle meshes used as placeholder shapes for lights, plus helpers that turn light
 * values into sizes for them. Each builder returns a CombinedVertexIndexBuffer whose Indices hold
 * three zero-based vertex positions per triangle. The size helpers derive a length from intensity
 * on a log scale, and a cone radius from that length and an angle, with small results raised to a
 * fixed floor.
 */
using System;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects
{
    public static class LightProxyGenerator
    {
        /// <summary>
        /// Floors applied by LimitRadius and LimitLength, in the same units as the lengths passed
        /// in.
        /// </summary>
        private static readonly double MinRadius = 1;
        private static readonly double MinLength = 2;
        /// <summary>
        /// Open cone with its apex at the origin and its rim circle of the given radius in the
        /// plane z = length. Each triangle joins the apex with two neighbouring rim points, and the
        /// modulo wraps the last one back to vertex 1. For segments = 4 the indices are 0,1,2 0,2,3
        /// 0,3,4 0,4,1. No base cap is built.
        /// </summary>
        public static CombinedVertexIndexBuffer CreateCone(double length, double radius, int segments)
        {
            var vertices = new dvec3[segments + 1];
            var indices = new int[segments * 3];

            vertices[0] = dvec3.Zero;
            for (int i = 0; i < segments; i++)
            {
                var angle = (double)i / segments * System.Math.PI * 2;
                vertices[i + 1] = new dvec3(System.Math.Cos(angle) * radius, System.Math.Sin(angle) * radius, length);
                indices[i * 3] = 0;
                indices[i * 3 + 1] = i + 1;
                indices[i * 3 + 2] = (i + 1) % segments + 1;
            }

            return new CombinedVertexIndexBuffer
            {
                Vertices = vertices, Indices = indices
            };
        }

        /// <summary>
        /// Unlike CreateCone, each triangle here has its own two rim vertices and spans only half
        /// of its 2π/segments slot, so the fan shows alternating filled and empty wedges.
        /// Odd-numbered triangles multiply the whole vector by 0.75, which pulls them toward the
        /// apex in z as well as in radius.
        /// </summary>
        public static CombinedVertexIndexBuffer CreateConeSegments(double length, double radius, int segments)
        {
            var vertices = new dvec3[2 * segments + 1];
            var indices = new int[segments * 3];

            vertices[0] = dvec3.Zero;
            for (int i = 0; i < segments; i++)
            {
                var angle = (double)(2 * i) / segments * System.Math.PI;
                var secondAngle = (double)(2 * i + 1) / segments * System.Math.PI;
                var scale = 1f;
                if (i % 2 != 0)
                {
                    scale = 0.75f;
                }
                vertices[2 * i + 1] = new dvec3(System.Math.Cos(angle) * radius, System.Math.Sin(angle) * radius, length) * scale;
                vertices[2 * i + 2] = new dvec3(System.Math.Cos(secondAngle) * radius, System.Math.Sin(secondAngle) * radius, length) * scale;
                indices[i * 3] = 0;
                indices[i * 3 + 1] = 2 * i + 1;
                indices[i * 3 + 2] = 2 * i + 2;
            }

            return new CombinedVertexIndexBuffer
            {
                Vertices = vertices, Indices = indices
            };
        }
        
        /// <summary>
        /// Regular icosahedron: 12 vertices at the cyclic permutations of (0, ±1, ±φ), where φ is
        /// the golden ratio, and 20 triangles. lambda is the distance of those points from the
        /// origin, so scaling by radius / lambda puts every vertex exactly radius from the origin;
        /// a is φ times that scale.
        /// </summary>
        public static CombinedVertexIndexBuffer CreateSphere(double radius)
        {
            var lambda = System.Math.Sqrt((5 + System.Math.Sqrt(5)) / 2);
            var initialScale = radius / lambda;
            var a = (System.Math.Sqrt(5) + 1) / 2 * initialScale;
            
            var vertices = new []
            {
                new dvec3(0, initialScale, a),
                new dvec3(0, initialScale, -a),
                new dvec3(0, -initialScale, a),
                new dvec3(0, -initialScale, -a),
                new dvec3(initialScale, a, 0),
                new dvec3(initialScale, -a, 0),
                new dvec3(-initialScale, a, 0),
                new dvec3(-initialScale, -a, 0),
                new dvec3(a, 0, initialScale),
                new dvec3(-a, 0, initialScale),
                new dvec3(a, 0, -initialScale),
                new dvec3(-a, 0, -initialScale),
            };

            var indices = new[]
            {
                0, 2, 8, 0, 8, 4, 0, 4, 6, 0, 6, 9, 0, 9, 2, 2, 5, 8, 8, 5, 10, 8, 10, 4,
                4, 10, 1, 4, 1, 6, 6, 1, 11, 6, 11, 9, 9, 11, 7, 9, 7, 2, 2, 7, 5, 3, 5, 7,
                3, 7, 11, 3, 11, 1, 3, 1, 10, 3, 10, 5
            };

            return new CombinedVertexIndexBuffer
            {
                Vertices = vertices, Indices = indices
            };
        }

        /// <summary>
        /// Closed cylinder along the y axis, centred on the origin. Bottom and top rim vertices are
        /// interleaved, so ring vertex i sits at 2i and 2i+1, and the two cap centres come last.
        /// Each segment emits four triangles: one for the bottom cap, one for the top cap and two
        /// for the side quad.
        /// </summary>
        public static CombinedVertexIndexBuffer CreateCylinder(double length, double radius, int segments)
        {
            var halfLength = length / 2;
            var vertices = new dvec3[2 + segments * 2];
            var indices = new int[segments * 12];

            var centerIndex = vertices.Length - 2;
            var centerTopIndex = vertices.Length - 1;
            vertices[centerIndex] = new dvec3(0, -halfLength, 0);
            vertices[centerTopIndex] = new dvec3(0, halfLength, 0);

            for (int i = 0; i < segments; i++)
            {
                var angle = (double)(2 * i) / segments * System.Math.PI;
                var x = System.Math.Cos(angle) * radius;
                var y = System.Math.Sin(angle) * radius;

                const int verticesPerSegment = 2;
                var index = verticesPerSegment * i;
                var topIndex = verticesPerSegment * i + 1;
                // Taking the modulo by centerIndex, which equals 2 * segments, wraps the last
                // segment onto the first rim pair. With segments = 4, centerIndex is 8, so at i =
                // 3 nextIndex is 8 % 8 = 0 and nextTopIndex is 9 % 8 = 1.
                var nextIndex = verticesPerSegment * (i + 1) % centerIndex;
                var nextTopIndex = (verticesPerSegment * (i + 1) + 1) % centerIndex;
                vertices[index] = new dvec3(x, -halfLength, y);
                vertices[topIndex] = new dvec3(x, halfLength, y);
                
                const int indicesPerSegment = 3 * 4; // 4 triangles per segment
                int indiceBase = indicesPerSegment * i;
                indices[indiceBase] = centerIndex;
                indices[indiceBase + 1] = index;
                indices[indiceBase + 2] = nextIndex;
                
                // The top cap lists its vertices in the opposite order to the bottom cap, so the
                // two caps face opposite ways.
                indices[indiceBase + 3] = centerTopIndex;
                indices[indiceBase + 4] = nextTopIndex;
                indices[indiceBase + 5] = topIndex;
                
                indices[indiceBase + 6] = index;
                indices[indiceBase + 7] = topIndex;
                indices[indiceBase + 8] = nextTopIndex;
                
                indices[indiceBase + 9] = index;
                indices[indiceBase + 10] = nextTopIndex;
                indices[indiceBase + 11] = nextIndex;
            }

            return new CombinedVertexIndexBuffer
            {
                Vertices = vertices, Indices = indices
            };
        }

        /// <summary>
        /// Flat disk in the z = 0 plane. Rim points come first at indices 0 to segments - 1 and the
        /// centre comes last at index segments. That index is also the wrap modulus, so the final
        /// triangle closes back to rim vertex 0.
        /// </summary>
        public static CombinedVertexIndexBuffer CreateDisk(double radius, int segments)
        {
            var vertices = new dvec3[1 + segments];
            var indices = new int[segments * 3];

            var centerIndex = vertices.Length - 1;
            vertices[centerIndex] = new dvec3(0, 0, 0);
            
            for (int i = 0; i < segments; i++)
            {
                var angle = (double)(2 * i) / segments * System.Math.PI;
                var x = System.Math.Cos(angle) * radius;
                var y = System.Math.Sin(angle) * radius;
                
                var index = (i + 1) % centerIndex;
                vertices[i] = new dvec3(x, y, 0);

                indices[3 * i] = centerIndex;
                indices[3 * i + 1] = i;
                indices[3 * i + 2] = index;
            }

            return new CombinedVertexIndexBuffer
            {
                Vertices = vertices, Indices = indices
            };
            
        }

        /// <summary>
        /// Doubles the base-10 logarithm: intensity 1000 gives 6, 10 gives 2 and 1 gives 0. Zero
        /// gives negative infinity and a negative input gives NaN.
        /// </summary>
        public static double GetSize(double luminousIntensity)
        {
            return System.Math.Log10(luminousIntensity) * 2;
        }

        public static double CalculateLengthFromIntensity(double luminousIntensity)
        {
            var length = GetSize(luminousIntensity);
            // Raised to at least MinLength. Intensity 10 gives 2, and intensity 5 gives about 1.4,
            // which becomes 2. Zero's negative infinity also becomes 2, while NaN from a negative
            // intensity passes through Math.Max unchanged.
            return LimitLength(length);
        }

        /// <summary>
        /// angle is the full opening angle in radians, halved because the tangent links the
        /// half-angle to the radius. Length 6 and angle π/2 give 6 · tan(π/4) = 6. Results below
        /// MinRadius are raised to it.
        /// </summary>
        public static double CalculateConeRadius(double length, double angle)
        {
            var radius = length * System.Math.Tan(angle / 2);
            return LimitRadius(radius);
        }

        public static double LimitRadius(double radius)
        {
            return System.Math.Max(radius, MinRadius);
        }

        public static double LimitLength(double length)
        {
            return System.Math.Max(length, MinLength);
        }
    }
}
