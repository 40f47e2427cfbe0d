/*
 * Shared geometry and hit-testing for tool handles: a pixel-window test for handle hits, a
 * closest-point projection that turns a mouse ray into a position on a line, and vertex builders
 * for fans, frustums, rings and a 2D arrow icon. Triangle builders return flat arrays with three
 * consecutive points per triangle. Fan builders return a centre followed by a closed rim. Frustum
 * shapes share a fixed 16-segment count and a 10 degree flare.
 */
using Eltador.Sketchup.Plugin.CustomObjects.Tools.ToolActions;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools
{
    public static class ToolUtils
    {
        public static readonly gvec4<byte> InactiveHandleColor = new gvec4<byte>(0xff, 0x00, 0x00, 0xff);
        public static readonly gvec4<byte> InactiveRotationHandleColor = new gvec4<byte>(0xff, 0x00, 0xff, 0xff);
        public static readonly gvec4<byte> ActiveHandleColor = new gvec4<byte>(0x00, 0x00, 0xff, 0xff);
        public static readonly gvec4<byte> HighlightColor = new gvec4<byte>(0xff, 0xff, 0x00, 0x23);
        public static readonly gvec4<byte> HighlightEdgeColor = new gvec4<byte>(0x7F, 0x7F, 0x7F, 0xff);

        public const int HandleSize = 10;

        /// <summary>
        /// Half-width in pixels of the square hit window around a handle; a click 5 pixels off in
        /// both x and y still hits.
        /// </summary>
        private const int HandleHitDetectionThreshold = 5;

        private const int NumberOfFrustumSegments = 16;
        private static readonly double FrustumBeamAngle = Calculator.DegreeToRadian(10);

        public static bool IsNearPoint(ViewMouseInteraction viewMouseInteraction, dvec3 pt)
        {
            return IsNearPoint(viewMouseInteraction.View, viewMouseInteraction.X, viewMouseInteraction.Y, pt);
        }

        /// <summary>
        /// Tests in screen space, so the hit area stays the same pixel size at any zoom; both edges
        /// of the window are inclusive.
        /// </summary>
        public static bool IsNearPoint(IView view, double x, double y, dvec3 pt)
        {
            dvec2 screenPt = view.ScreenCoords(pt);
            return Math.Abs(screenPt.x - x) <= HandleHitDetectionThreshold && Math.Abs(screenPt.y - y) <= HandleHitDetectionThreshold;
        }

        /// <summary>
        /// Returns the point on the line through supportVector and directionVector that is nearest
        /// to the ray. nv is perpendicular to the ray and lies in the plane of the ray and the
        /// line, so the plane through the ray origin with normal nv contains the ray. Intersecting
        /// the line with that plane gives t. When the ray runs parallel to the line, nv and the
        /// denominator are zero and t is not finite.
        /// </summary>
        public static dvec3 GetPerpendicularBasePoint(Tuple<dvec3, dvec3> ray, dvec3 supportVector, dvec3 directionVector)
        {
            dvec3 ro = ray.Item1;
            dvec3 rd = ray.Item2;

            dvec3 p1 = supportVector;
            dvec3 p2 = directionVector - supportVector;

            dvec3 nv = dvec3.Cross(rd, dvec3.Cross(rd, p2));

            double t = (dvec3.Dot(ro, nv) - dvec3.Dot(p1, nv)) / dvec3.Dot(p2, nv);

            return t * p2 + p1;
        }

        /// <summary>
        /// Apex at the origin, rim at z = length. The loop runs to i = segments so the last rim
        /// point repeats the first at 2π and closes the fan; with 4 segments the array holds 6
        /// points, the apex plus 5 rim points.
        /// </summary>
        public static dvec3[] CreateConeTriangleFan(double length, double radius, int segments)
        {
            dvec3[] vertices = new dvec3[segments + 2];
            vertices[0] = dvec3.Zero;

            for (int i = 0; i <= segments; i++)
            {
                double angle = (double)i / segments * Math.PI * 2;
                vertices[i + 1] = new dvec3(Math.Cos(angle) * radius, Math.Sin(angle) * radius, length);
            }

            return vertices;
        }

        /// <summary>
        /// Eight triangles cover the four sloped sides only; neither the base rectangle nor the top
        /// is closed.
        /// </summary>
        public static dvec3[] CreateFrustumTriangles(double width, double length, double height)
        {
            dvec3[] vertices = CreateFrustumVertices(width, length, height, FrustumBeamAngle);

            dvec3[] triangles =
            {
                vertices[0], vertices[1], vertices[4],
                vertices[1], vertices[5], vertices[4],
                vertices[1], vertices[3], vertices[5],
                vertices[3], vertices[7], vertices[5],
                vertices[2], vertices[0], vertices[6],
                vertices[0], vertices[4], vertices[6],
                vertices[3], vertices[2], vertices[7],
                vertices[2], vertices[6], vertices[7]
            };

            return triangles;
        }

        /// <summary>
        /// One continuous path of 18 points that visits every edge of the frustum, retracing some
        /// edges so the path never breaks.
        /// </summary>
        public static dvec3[] CreateFrustumPolyLine(double width, double length, double height)
        {
            dvec3[] vertices = CreateFrustumVertices(width, length, height, FrustumBeamAngle);

            dvec3[] polyline =
            {
                vertices[0], vertices[2], vertices[6],
                vertices[7], vertices[5], vertices[4],
                vertices[0], vertices[1], vertices[3],
                vertices[2], vertices[6], vertices[4],
                vertices[5], vertices[1], vertices[3],
                vertices[7], vertices[3], vertices[1]
            };

            return polyline;
        }

        /// <summary>
        /// Indices 0-3 are the base rectangle at z = 0 and 4-7 the top at z = height, widened by
        /// height·tan(angle) on each side; for height 10 and 10 degrees that is about 1.76. All
        /// points are then shifted so the base is centred on x and y, while z is left alone.
        /// </summary>
        private static dvec3[] CreateFrustumVertices(double width, double length, double height, double frustumAngle)
        {
            dvec3[] vertices =
            {
                dvec3.Zero,
                new dvec3(width, 0.0, 0.0),
                new dvec3(0.0, length, 0.0),
                new dvec3(width, length, 0.0),
                new dvec3(),
                new dvec3(),
                new dvec3(),
                new dvec3()
            };

            double frustum = height * Math.Tan(frustumAngle);
            vertices[4] = new dvec3(-frustum, -frustum, height);
            vertices[5] = new dvec3(width + frustum, -frustum, height);
            vertices[6] = new dvec3(-frustum, length + frustum, height);
            vertices[7] = new dvec3(width + frustum, length + frustum, height);

            double centerX = width / 2;
            double centerY = length / 2;
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i].x -= centerX;
                vertices[i].y -= centerY;
            }

            return vertices;
        }

        public static dvec3[] CreateConicalFrustumTriangles(double length, double radius)
        {
            int numberOfSegments = NumberOfFrustumSegments;

            dvec3[] vertices = CreateConicalFrustumVertices(length, radius, numberOfSegments, FrustumBeamAngle);

            // Six points, two triangles, per segment: 16 segments give 96 points.
            dvec3[] triangles = new dvec3[numberOfSegments * 6];

            for (int i = 0; i < numberOfSegments; i++)
            {
                int triPointsStart = 6 * i;
                int vertexTrianglesStart = 2 * i;
                dvec3 previousInner = vertices[vertexTrianglesStart];
                dvec3 previousOuter = vertices[vertexTrianglesStart + 1];
                // The modulo wraps the last segment back to vertices 0 and 1, closing the ring
                // without a duplicate vertex.
                dvec3 currentInner = vertices[(vertexTrianglesStart + 2) % vertices.Length];
                dvec3 currentOuter = vertices[(vertexTrianglesStart + 3) % vertices.Length];
                triangles[triPointsStart] = previousInner;
                triangles[triPointsStart + 1] = currentInner;
                triangles[triPointsStart + 2] = previousOuter;
                triangles[triPointsStart + 3] = currentInner;
                triangles[triPointsStart + 4] = currentOuter;
                triangles[triPointsStart + 5] = previousOuter;
            }

            return triangles;
        }

        /// <summary>
        /// Interleaves vertices: even indices lie on the inner circle at z = 0, odd ones on the
        /// wider circle at z = length, whose radius grows by length·sin(angle).
        /// </summary>
        private static dvec3[] CreateConicalFrustumVertices(double length, double radius, int segments,
            double frustumAngle)
        {
            double outerRadius = radius + length * Math.Sin(frustumAngle);

            dvec3[] vertices = new dvec3[segments * 2];

            for (int i = 0; i < segments; i++)
            {
                double angle = 2 * i / (double)segments * Math.PI;

                vertices[2 * i] = new dvec3(Math.Cos(angle) * radius, Math.Sin(angle) * radius, 0.0);
                vertices[2 * i + 1] = new dvec3(Math.Cos(angle) * outerRadius, Math.Sin(angle) * outerRadius, length);
            }

            return vertices;
        }

        /// <summary>
        /// Two triangles forming arrow heads that point left and right. With size 20, head and body
        /// are both 10, so the left tip is at x = -10 with its base at x = -5, and the right tip is
        /// at x = 20 with its base at x = 15; each base spans 5 above and below.
        /// </summary>
        public static dvec2[] CreateEastWestScrollIcon()
        {
            const double arrowSize = 20;
            const double arrowHeadRatio = 0.5;

            dvec2[] trianges = new dvec2[6];
            double arrowHead = arrowSize * arrowHeadRatio;
            double arrowBody = arrowSize - arrowHead;
            const double sizeOfArrowEnd = 5;

            trianges[0] = new dvec2(-arrowBody / 2, -sizeOfArrowEnd);
            trianges[1] = new dvec2(-arrowBody, 0);
            trianges[2] = new dvec2(-arrowBody / 2, sizeOfArrowEnd);

            trianges[3] = new dvec2(arrowBody + arrowHead / 2, -sizeOfArrowEnd);
            trianges[4] = new dvec2(arrowBody + arrowHead / 2, sizeOfArrowEnd);
            trianges[5] = new dvec2(arrowSize, 0);

            return trianges;
        }

        public static dvec3[] CreateDiskFan(double r, int segments = 32)
        {
            List<dvec3> vertices = new List<dvec3>(segments + 2) { dvec3.Zero };

            for (int i = 0; i <= segments; i++)
            {
                double angle = (double)i / segments * Math.PI * 2;

                vertices.Add(new dvec3(Math.Cos(angle) * r, Math.Sin(angle) * r, 0));
            }

            return vertices.ToArray();
        }

        /// <summary>
        /// Builds a ring between radii r1 and r2 as two triangles per segment; next wraps to 0 so
        /// the last segment joins the first. Angles are computed once, and their sines and cosines
        /// are cached for all points.
        /// </summary>
        public static dvec3[] CreateOuterDisk(double r1, double r2, int segments = 32)
        {
            List<dvec3> vertices = new List<dvec3>(segments * 6);

            double[] anglePerSegment = Enumerable.Range(0, segments)
                .Select(i => (double)i / segments * Math.PI * 2)
                .ToArray();
            double[] sin = Array.ConvertAll(anglePerSegment, Math.Sin);
            double[] cos = Array.ConvertAll(anglePerSegment, Math.Cos);

            dvec3 dvec3(int i, double r) => new dvec3(cos[i] * r, sin[i] * r, 0);

            for (int i = 0; i < segments; i++)
            {
                int next = (i + 1) % segments;

                dvec3 v0 = dvec3(i, r1)
                    ;
                dvec3 v1 = dvec3(i, r2);
                dvec3 v2 = dvec3(next, r1);
                dvec3 v3 = dvec3(next, r2);

                vertices.AddRange(new[] { v0, v1, v2, v2, v1, v3 });
            }

            return vertices.ToArray();
        }

        /// <summary>
        /// Result in radians from 0 to π; a zero-length vector divides by zero and gives NaN.
        /// </summary>
        public static double GetAngleBetween(dvec3 a, dvec3 b)
        {
            return Math.Acos(dvec3.Dot(a, b) / (a.Length * b.Length));
        }

        /// <summary>
        /// When the ray hits nothing, falls back to a point 100 direction lengths from the centre,
        /// so that distance scales with the direction's length.
        /// </summary>
        public static dvec3 GetTargetFromDirection(IModel model, dvec3 center, dvec3 direction)
        {
            dvec3? targetPosition = model.RayTest(center, direction);

            const int distanceFactor = 100;
            return targetPosition ?? center + (direction * distanceFactor);
        }

        /// <summary>
        /// Offsets the icon's points by (x, y) in screen space and draws them as 2D triangles.
        /// </summary>
        public static void DrawIcon(IView view, dvec2[] iconPoints, double x, double y)
        {
            dvec2[] transformedPoints = new dvec2[iconPoints.Length];
            for (int i = 0; i < iconPoints.Length; i++)
            {
                transformedPoints[i] = new dvec2(iconPoints[i].x + x, iconPoints[i].y + y);
            }

            view.DrawTriangles2D(transformedPoints);
        }
    }
}
