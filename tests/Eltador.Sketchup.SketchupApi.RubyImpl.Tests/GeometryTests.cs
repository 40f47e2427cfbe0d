/*
 * Drives the Ruby-backed geometry API against a fresh model per test through Host.Run. Each test
 * builds faces, edges, definitions or instances with C# calls, then reads the same model back
 * through the C# wrappers, so both the writing path and the reading path are exercised. The tests
 * cover faces, edges, component definitions and instances, erasure and ray tests. Two AssertClose
 * helpers compare floating-point results within a tolerance wherever a rotation brings in
 * rounding.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Tests;

public class GeometryTests
{
    [Fact]
    public void FacesAddedThroughTheApiComeBackAsMeshes() => Host.Run((_, model) =>
    {
        // The four corners of a 10 by 10 square in z = 0 run counter-clockwise when seen from
        // above, which is why the face normal comes out as +z.
        dvec3[] points = [new(0, 0, 0), new(10, 0, 0), new(10, 10, 0), new(0, 10, 0)];
        // The index list holds two triangles, 0-1-2 and 0-2-3, which split the square along the
        // diagonal from corner 0 to corner 2.
        model.Entities.ClearAndAddFaces(points, [0, 1, 2, 0, 2, 3]);

        var faces = model.Entities.ToArray().OfType<IFace>().ToArray();
        Assert.Equal(2, faces.Length);
        // The four outer edges plus the one shared diagonal give five edges, not six.
        Assert.Equal(5, model.Entities.ToArray().OfType<IEdge>().Count());
        var mesh = faces[0].Mesh(PolygonMeshFlags.Normals | PolygonMeshFlags.UVQFront);
        // Mesh points come back as single-precision vec3 and hold only the first triangle's three
        // corners.
        Assert.Equal([new vec3(0, 0, 0), new vec3(10, 0, 0), new vec3(10, 10, 0)], mesh.GetPoints());
        Assert.Equal([0, 1, 2], mesh.GetPolygons());
        Assert.All(mesh.GetNormals(), n => Assert.Equal(new vec3(0, 0, 1), n));
        Assert.Equal(new dvec3(0, 0, 1), faces[0].Normal);
        // The two triangles share the diagonal edge.
        Assert.Equal([faces[1]], faces[0].AdjacentFaces());
    });

    /// <summary>
    /// Two indices cannot form a triangle, so the call must throw an ArgumentException.
    /// </summary>
    [Fact]
    public void ClearAndAddFacesRejectsIndicesThatAreNotTriangles() => Host.Run((_, model) =>
        Assert.Throws<ArgumentException>(() => model.Entities.ClearAndAddFaces([dvec3.Zero, dvec3.UnitX], [0, 1])));

    [Fact]
    public void InstancesKeepTheirTransformationAndDefinition() => Host.Run((_, model) =>
    {
        var definition = model.CreateDefinition("Box");
        definition.Entities.AddBoundingBoxEdges(dvec3.Zero, new dvec3(1, 2, 3));
        // Translate times RotateZ applies the quarter turn to a point first and the shift second.
        var transformation = dmat4.Translate(new dvec3(5, 0, 0)) * dmat4.RotateZ(Math.PI / 2);

        var instance = model.Entities.AddInstance(definition, transformation);

        // A box outline has twelve edges.
        Assert.Equal(12, definition.Entities.ToArray().Length);
        Assert.Equal(definition, instance.Definition);
        Assert.Equal(definition, model.GetDefinitionOfEntity(instance));
        Assert.True(instance.IsTopLevel);
        Assert.Equal(definition, definition.Entities.Parent);
        AssertClose(transformation, instance.Transformation);
        // Worked example: turning the box (0,0,0)-(1,2,3) by 90° about z maps x in [0,1] and y in
        // [0,2] to x in [-2,0] and y in [0,1]. The shift of 5 then gives x in [3,5], and z stays
        // in [0,3].
        var (min, max) = instance.Bounds;
        AssertClose(new dvec3(3, 0, 0), min);
        AssertClose(new dvec3(5, 1, 3), max);
    });

    [Fact]
    public void DefinitionsAndInstancesAreChanged() => Host.Run((_, model) =>
    {
        var definition = model.CreateDefinition("Sign");
        definition.Entities.AddBoundingBoxEdges(dvec3.Zero, dvec3.Ones);
        var instance = model.CreateInstance(definition, dmat4.Identity);
        var path = Path.Combine(Path.GetTempPath(), $"sign-{Guid.NewGuid():N}.skp");

        definition.Name = "Billboard";
        definition.Behavior.AlwaysFaceCamera = true;
        definition.Behavior.NoScaleMask = ScaleMask.NoScale;
        // Scale(2) puts 2 on the diagonal, so m00 reads back as 2.
        instance.Transformation = dmat4.Scale(2);
        definition.SaveAs(path);

        Assert.Equal("Billboard", model.Definitions().Single().Name);
        Assert.True(definition.Behavior.AlwaysFaceCamera);
        Assert.Equal(ScaleMask.NoScale, definition.Behavior.NoScaleMask);
        Assert.Equal(2, instance.Transformation.m00);
        Assert.Equal([instance], definition.GetInstances());
        Assert.Equal(path, definition.Path);
        Assert.Empty(File.ReadAllText(path)); // edges have no place in the model file
        File.Delete(path);
    });

    [Fact]
    public void ErasedEntitiesAreNoLongerWrapped() => Host.Run((_, model) =>
    {
        model.Entities.ClearAndAddFaces([dvec3.Zero, dvec3.UnitX, dvec3.UnitY], [0, 1, 2]);
        var face = model.Entities.ToArray().OfType<IFace>().Single();

        model.Entities.EraseEntities(face);

        Assert.True(face.IsDeleted);
        Assert.Empty(model.Entities.ToArray().OfType<IFace>());
        // After erasure the id no longer resolves to any entity.
        Assert.Empty(model.FindEntityById(face.Id));
    });

    [Fact]
    public void RayTestHitsTheNearestFace() => Host.Run((_, model) =>
    {
        model.Entities.ClearAndAddFaces([dvec3.Zero, new(10, 0, 0), new(10, 10, 0), new(0, 10, 0)], [0, 1, 2, 0, 2, 3]);

        // The ray starts 5 units above the square and points straight down, so it meets the face
        // at z = 0 directly below its start.
        Assert.Equal(new dvec3(2, 3, 0), model.RayTest(new dvec3(2, 3, 5), -dvec3.UnitZ));
        // x = 20 lies outside the square's 0..10 span, so the ray misses and the result is null.
        Assert.Null(model.RayTest(new dvec3(20, 3, 5), -dvec3.UnitZ));
    });

    /// <summary>
    /// Compares by the length of the difference vector, so tiny errors left by rotating through
    /// PI/2 still pass.
    /// </summary>
    private static void AssertClose(dvec3 expected, dvec3 actual) =>
        Assert.True((expected - actual).Length < 1e-9, $"{expected} != {actual}");

    /// <summary>
    /// Compares each matrix entry, rounded to nine decimal places.
    /// </summary>
    private static void AssertClose(dmat4 expected, dmat4 actual) =>
        Assert.All(expected.ToArray().Zip(actual.ToArray()), p => Assert.Equal(p.First, p.Second, 9));
}
