/*
 * The viewer as a live viewport: turns each exported world into the link's scene messages
 * (materials, also those external documents bring, the renderer's default material for faces
 * that have none, one model per definition and inherited material, one instance per placed model
 * with its transformation from the root, one light per placed light) and sends what changed
 * since the last world, the camera, the sun as the environment, and the markers that end the
 * first export and each later change.
 */
using Chaos.Envision.LiveLink;
using CyreLor;
using Eltador.Cad;
using Eltador.Cad.ExportedWorld;
using Eltador.Cad.FlatWorld;
using Eltador.Cad.RenderingSync;
using Eltador.Materials;
using Eltador.Threading;
using GlmSharp;
using Google.Protobuf;
using Material = CyreLor.Material;

namespace Chaos.Envision;

/// <summary>
/// Turns each world the CAD exports into the viewer's scene messages and sends only what differs
/// from the world sent before. Send walks the instance tree with Collect, which fills fresh
/// material, model, instance and light dictionaries. Sync then compares each dictionary with the
/// one last sent, adds, updates or removes items by persistent id, and keeps the new dictionary as
/// the sent state. StartExport and FinishExport bracket the first export: between them SetWorld
/// sends no update marker, and FinishExport sends the initial-update marker in its place. Camera
/// and sun changes go straight to the link, with the sun given either as an explicit direction or
/// as a place and time.
/// </summary>
public class EnvisionLiveViewport(IEnvisionLiveLink link) : ILiveViewport
{
    /// <summary>
    /// What was last sent, keyed by persistent id. Each Send replaces these with the dictionaries
    /// it has just built, so an item that has not changed is not sent again.
    /// </summary>
    private Dictionary<string, Material> _materials = new();
    private Dictionary<string, Model> _models = new();
    private Dictionary<string, Instance> _instances = new();
    private Dictionary<string, Light> _lights = new();
    /// <summary>
    /// True from StartExport until FinishExport. While it is set, SetWorld leaves out the
    /// per-change FinishUpdate marker.
    /// </summary>
    private bool _isExporting;

    public IExportProgress StartExport(ISynchronizedEventQueue eventQueue)
    {
        // Export progress is not reported to the viewer, so the returned reporter ignores
        // everything it is given.
        _isExporting = true;
        return new NoProgress();
    }

    public void FinishExport(ISynchronizedEventQueue eventQueue)
    {
        _isExporting = false;
        // Ends the first export. Worlds set after this point are each closed with FinishUpdate in
        // SetWorld.
        link.InitialUpdateCompleted();
    }

    public void InitializeContext(ISynchronizedEventQueue eventQueue, ViewportContext viewportContext, ViewContent viewContent, bool isCsOnly)
    {
        // The document is named before its world is sent, so the scene messages that follow belong
        // to that document.
        link.ChangeDocument(viewportContext.Document.Name ?? string.Empty, viewportContext.Document.Filepath ?? string.Empty);
        Send(viewContent.World);
        if (viewContent.Camera is { } camera)
            SetCamera(eventQueue, camera);
        SetSunPosition(eventQueue, viewContent.SunPosition);
    }

    public void SetWorld(ISynchronizedEventQueue eventQueue, IFlatWorldHandle world)
    {
        Send(world);
        // During the first export, FinishExport sends the closing marker instead of this call.
        if (!_isExporting)
            link.FinishUpdate();
    }

    /// <summary>
    /// The CAD camera becomes the viewer's live view.
    /// </summary>
    public void SetCamera(ISynchronizedEventQueue eventQueue, Eltador.Cad.Views.Camera camera) => link.UpdateLiveView(ToCamera(camera));

    /// <summary>
    /// A perspective camera passes on its field-of-view angle. Any other camera is sent with
    /// IsOrtho set and a field of view of 0.
    /// </summary>
    internal static CyreLor.Camera ToCamera(Eltador.Cad.Views.Camera camera) => new()
    {
        Position = new ApiVector { X = (float)camera.Position.x, Y = (float)camera.Position.y, Z = (float)camera.Position.z },
        Orientation = new ApiQuaternion { X = (float)camera.Orientation.x, Y = (float)camera.Orientation.y, Z = (float)camera.Orientation.z, W = (float)camera.Orientation.w },
        Fov = camera is Eltador.Cad.Views.PerspectiveCamera perspective ? (float)perspective.FieldOfView.Angle : 0,
        IsOrtho = camera is not Eltador.Cad.Views.PerspectiveCamera
    };

    /// <summary>
    /// Camera sync state, section planes, resolution and live-update requests are not passed to the
    /// viewer, so these handlers do nothing.
    /// </summary>
    public void SetCameraSyncState(ISynchronizedEventQueue eventQueue, bool isEnabled) { }

    /// <summary>The sun as the environment's sun transform: its Z axis points to the sun (Y up, north -Z).</summary>
    public void SetSunPosition(ISynchronizedEventQueue eventQueue, Eltador.Cad.Views.SunPosition? sunPosition)
    {
        // With no sun position, or a type not matched here, the sun defaults to azimuth 0 and
        // altitude π/2, which is straight overhead.
        var (azimuth, altitude) = sunPosition switch
        {
            Eltador.Cad.Views.ExplicitSunPosition explicitSun => (explicitSun.Azimuth, explicitSun.Altitude),
            Eltador.Cad.Views.PlaceAndTimeSunPosition placeAndTime => SunDirection(placeAndTime),
            _ => (0, Math.PI / 2)
        };
        // Unit vector toward the sun, with Y up and azimuth turning from -Z. For example, azimuth
        // 0 and altitude 0 give (0, 0, -1), and azimuth π/2 gives (1, 0, 0).
        var toSun = new dvec3(Math.Sin(azimuth) * Math.Cos(altitude), Math.Sin(altitude), -Math.Cos(azimuth) * Math.Cos(altitude));
        // When the sun is almost vertical, crossing it with Y would give a near-zero vector, so X
        // serves as the first axis. Otherwise the first axis is horizontal and perpendicular to
        // the sun.
        var x = Math.Abs(toSun.y) > 0.999 ? dvec3.UnitX : dvec3.Cross(dvec3.UnitY, toSun).Normalized;
        link.UpdateEnvironment(new CyreLor.Environment
        {
            SunTransform = ToTransform(new dmat4(new dvec4(x, 0), new dvec4(dvec3.Cross(toSun, x), 0), new dvec4(toSun, 0), dvec4.UnitW))
        });
    }

    /// <summary>
    /// The sun's azimuth (clockwise from the model's north, whose angle from the model's Y axis the
    /// place gives in degrees) and altitude, in radians, by the usual approximation of the solar position.
    /// </summary>
    private static (double Azimuth, double Altitude) SunDirection(Eltador.Cad.Views.PlaceAndTimeSunPosition sun)
    {
        var utc = sun.LocalTime.UtcDateTime;
        // The day's fraction of the year in radians, counted from noon UTC on the first day of the
        // year.
        var gamma = 2 * Math.PI / 365 * (utc.DayOfYear - 1 + (utc.TimeOfDay.TotalHours - 12) / 24);
        var declination = 0.006918 - 0.399912 * Math.Cos(gamma) + 0.070257 * Math.Sin(gamma) - 0.006758 * Math.Cos(2 * gamma)
            + 0.000907 * Math.Sin(2 * gamma) - 0.002697 * Math.Cos(3 * gamma) + 0.00148 * Math.Sin(3 * gamma);
        var equationOfTime = 229.18 * (0.000075 + 0.001868 * Math.Cos(gamma) - 0.032077 * Math.Sin(gamma)
            - 0.014615 * Math.Cos(2 * gamma) - 0.040849 * Math.Sin(2 * gamma));
        // The hour angle in radians. For example, at 12:00 UTC, longitude 0 and an equation of
        // time of 0, this gives (720 / 4 − 180) = 0, so the sun is on the meridian.
        var hourAngle = ((utc.TimeOfDay.TotalMinutes + equationOfTime + 4 * sun.GeoLocation.Longitude) / 4 - 180) * Math.PI / 180;
        var latitude = sun.GeoLocation.Latitude * Math.PI / 180;
        var altitude = Math.Asin(Math.Sin(latitude) * Math.Sin(declination) + Math.Cos(latitude) * Math.Cos(declination) * Math.Cos(hourAngle));
        // Atan2 plus π. At hour angle 0, at a latitude above the declination, the second argument
        // is positive, which gives 0 + π, so the sun lies at azimuth π from north.
        var azimuth = Math.Atan2(Math.Sin(hourAngle), Math.Cos(hourAngle) * Math.Sin(latitude) - Math.Tan(declination) * Math.Cos(latitude)) + Math.PI;
        return (azimuth + sun.GeoLocation.NorthAngle * Math.PI / 180, altitude);
    }

    public void SetGlobalSectionPlanes(ISynchronizedEventQueue eventQueue, dvec4? sectionPlane) { }
    public void SetViewportResolution(ISynchronizedEventQueue eventQueue, int width, int height) { }
    public void SetAreLiveUpdatesRequested(ISynchronizedEventQueue eventQueue, bool areRequested) { }

    /// <summary>Sends what is new or changed since the last world, and removes what it no longer holds.</summary>
    private void Send(IFlatWorldHandle world)
    {
        // Every world is rebuilt from scratch. Its materials are keyed by the string form of their
        // export id, which is also the id that submeshes name.
        var materials = world.World.Materials.Materials.ToDictionary(pair => pair.Key.ToString(), pair => ToMaterial(pair.Key.ToString(), pair.Value.Material));
        var models = new Dictionary<string, Model>();
        var instances = new Dictionary<string, Instance>();
        var lights = new Dictionary<string, Light>();
        // Collection starts at the root with an empty path, the identity transformation and no
        // inherited material.
        Collect(world, world.World.Geometry, [], dmat4.Identity, default, materials, models, instances, lights);
        // Faces with no material of their own nor an inherited one name the empty id: the renderer's default material.
        if (models.Values.Any(model => model.Meshes.Any(mesh => mesh.Submeshes.Any(submesh => submesh.MaterialId.Length == 0))))
            materials[string.Empty] = ToMaterial(string.Empty, MaterialConstants.CreateFallbackMaterial("Default"));

        // Materials are synced first, then models, then instances, then lights, so that items
        // arrive after those they name. A changed material or model is sent again through its add
        // call, because no update call is passed for those two.
        _materials = Sync(_materials, materials, link.AddMaterial, link.AddMaterial, link.RemoveMaterial);
        _models = Sync(_models, models, link.AddModel, link.AddModel, link.RemoveModel);
        _instances = Sync(_instances, instances, link.AddModelInstance, link.UpdateModelInstance, link.RemoveModelInstance);
        _lights = Sync(_lights, lights, link.AddLight, link.UpdateLight, link.RemoveLight);
    }

    private static Dictionary<string, T> Sync<T>(Dictionary<string, T> sent, Dictionary<string, T> now, Action<T, CancellationToken> add,
        Action<T, CancellationToken> update, Action<string, CancellationToken> remove) where T : IMessage
    {
        foreach (var (id, item) in now)
        {
            // An id that was not sent before is added. One that was sent before is updated only
            // when its message no longer equals the sent one by value.
            if (!sent.TryGetValue(id, out var old))
                add(item, CancellationToken.None);
            else if (!old.Equals(item))
                update(item, CancellationToken.None);
        }
        // Ids that were sent before and are missing from the new world are removed.
        foreach (var id in sent.Keys.Except(now.Keys))
            remove(id, CancellationToken.None);
        // The caller stores the returned dictionary as the new sent state.
        return now;
    }

    private static void Collect(IFlatWorldHandle world, ExportedModelInstance instance, ExportId[] parentPath, dmat4 parentTransformation,
        ExportId inheritedMaterial, Dictionary<string, Material> materials, Dictionary<string, Model> models, Dictionary<string, Instance> instances,
        Dictionary<string, Light> lights)
    {
        // The path from the root identifies this placement, and world.InstanceIds maps it to the
        // instance and light ids.
        var path = new TreePath([.. parentPath, instance.Id]);
        // The parent's transformation is applied outside this instance's own, so the product is
        // the transformation from the root.
        var transformation = parentTransformation * instance.Transformation;
        // An instance's own front material overrides the one it inherits, and is passed on to its
        // children.
        var material = instance.FrontMaterial.HasValue ? instance.FrontMaterial : inheritedMaterial;
        if (instance.Definition.Content is ExportedGeometry { Faces.Length: > 0 } geometry)
        {
            // When every face has its own material, the model does not depend on the inherited
            // one, so all placements share it under the definition id. Otherwise the inherited
            // material is part of the id, so placements that inherit different materials get
            // separate models.
            var modelId = geometry.Faces.All(face => face.MaterialFront.HasValue) ? instance.Definition.Id.ToString() : $"{instance.Definition.Id}@{material}";
            // TryAdd keeps the first model built for an id, since the same id means the same faces
            // and materials.
            models.TryAdd(modelId, ToModel(modelId, geometry.Faces, material));
            var id = world.InstanceIds[path].ToString();
            // Keyed by instance id, so every placement gets its own instance with its own
            // transformation, even when the model is shared.
            instances[id] = new Instance { PersistentId = id, ModelId = modelId, Transform = ToTransform(transformation), HierarchyPath = { instance.SceneHierarchyPath } };
        }
        // An external document's faces name the materials it brings.
        if (instance.Definition.Content is ExportedGeometryFromExternalDocument document)
            foreach (var (materialId, documentMaterial) in document.Materials)
                materials.TryAdd(materialId.ToString(), ToMaterial(materialId.ToString(), documentMaterial.Material));
        if (instance.Definition.Content is ExportedLight light)
        {
            // A light takes the placement's instance id and its transformation from the root.
            var id = world.InstanceIds[path].ToString();
            lights[id] = ToLight(id, light, transformation, instance.SceneHierarchyPath);
        }
        // An external document's definition holds its loose faces as its own content and keeps, in place, the
        // container they came from: they are sent once, as the definition's.
        foreach (var child in instance.Definition.SubInstances.Where(child => !(instance.Definition.Content is ExportedGeometryFromExternalDocument own
                     && child.Definition.Content?.Faces is { Length: > 0 } faces && faces.SequenceEqual(own.Faces))))
            Collect(world, child, path.PathFromRootToLeaf, transformation, material, materials, models, instances, lights);
    }

    /// <summary>One submesh per material; faces without their own material take the inherited one.</summary>
    private static Model ToModel(string modelId, ExportedFace[] faces, ExportId inheritedMaterial)
    {
        // A model is sent as a single mesh whose transform is the identity; the placement is
        // carried by the instance instead.
        var mesh = new Mesh { Transform = ToTransform(dmat4.Identity) };
        // Faces are grouped by their effective material id, so each submesh holds every face of
        // one material.
        foreach (var group in faces.GroupBy(face => (face.MaterialFront.HasValue ? face.MaterialFront : inheritedMaterial).ToString()))
        {
            var submesh = new Submesh { MaterialId = group.Key };
            foreach (var face in group)
            {
                // Indices are offset by the vertex count before this face. For example, if the
                // first face has 3 points, the second face's index 0 becomes 3.
                var first = submesh.Vertices.Count;
                submesh.Vertices.AddRange(face.Points.Select(point => new ApiVector { X = point.x, Y = point.y, Z = point.z }));
                submesh.Normals.AddRange(face.Normals.Select(normal => new ApiVector { X = normal.x, Y = normal.y, Z = normal.z }));
                // A face without front UVs adds no UVs.
                submesh.Uvs.AddRange((face.UvsFront ?? []).Select(uv => new ApiVector2 { X = uv.x, Y = uv.y }));
                submesh.Indices.AddRange(face.TriangleIndices.Select(index => first + index));
            }
            mesh.Submeshes.Add(submesh);
        }
        return new Model { PersistentId = modelId, Meshes = { mesh } };
    }

    private static Light ToLight(string id, ExportedLight light, dmat4 transformation, string[] hierarchyPath)
    {
        // Id, intensity, transformation and hierarchy path are common to all lights. The switch
        // below sets the type and the fields that belong to it, and a light of a type not listed
        // keeps the message's defaults.
        var message = new Light { PersistentId = id, Intensity = (float)light.Intensity, Transform = ToTransform(transformation), HierarchyPath = { hierarchyPath } };
        switch (light)
        {
            case ExportedPointLight point: (message.Type, message.Radius) = (LightType.Point, (float)point.LightSourceRadius); break;
            case ExportedSpotLight spot: (message.Type, message.BeamAngle) = (LightType.Spot, (float)spot.BeamAngle); break;
            case ExportedIesLight ies: (message.Type, message.IesPath) = (LightType.Ies, ies.IesFile ?? string.Empty); break;
            case ExportedLinearLight linear: (message.Type, message.Length) = (LightType.Linear, (float)linear.Length); break;
            case ExportedRectangularLight rectangular: (message.Type, message.Length, message.Width) = (LightType.Rectangular, (float)rectangular.Length, (float)rectangular.Width); break;
            case ExportedDiskLight disk: (message.Type, message.Radius) = (LightType.Disc, (float)disk.LightSourceRadius); break;
        }
        return message;
    }

    private static Material ToMaterial(string id, Eltador.Cad.Materials.Material material)
    {
        // An explicit color comes from a color albedo or a colored texture albedo; anything else
        // is sent as white.
        var color = material.Albedo switch
        {
            Eltador.Cad.Materials.ColorAlbedoSettings { Color: Eltador.Cad.Materials.ExplicitColor explicitColor } => explicitColor.Color,
            Eltador.Cad.Materials.ColoredTextureAlbedoSettings { Color: Eltador.Cad.Materials.ExplicitColor explicitColor } => explicitColor.Color,
            _ => new dvec3(1, 1, 1)
        };
        // Opacity starts at 1 and changes only when an alpha transparency is found below.
        var message = new Material { PersistentId = id, Name = material.Name, AlbedoColor = new ApiColor { R = (float)color.x, G = (float)color.y, B = (float)color.z, A = 1 }, Opacity = 1 };
        // Only the listed material types give reflection settings, and only default and glass
        // materials give transparency. Every other material has neither.
        var (reflection, transparency) = material switch
        {
            Eltador.Cad.Materials.DefaultMaterial m => (m.Reflection, m.Transparency),
            Eltador.Cad.Materials.GlassMaterial m => (m.Reflection, m.Transparency),
            Eltador.Cad.Materials.ClearcoatMaterial m => (m.Reflection, null),
            Eltador.Cad.Materials.FoliageMaterial m => (m.Reflection, null),
            Eltador.Cad.Materials.GrassMaterial m => (m.Reflection, null),
            Eltador.Cad.Materials.CarpetMaterial m => (m.Reflection, null),
            Eltador.Cad.Materials.SelfIlluminatedMaterial m => (m.Reflection, (Eltador.Cad.Materials.TransparencySettings?)null),
            _ => (null, null)
        };
        // Types not listed here, among them default, carpet and self-illuminated materials, are
        // sent as the default type.
        message.MaterialType = material switch
        {
            Eltador.Cad.Materials.GlassMaterial => MaterialType.Glass,
            Eltador.Cad.Materials.ClearcoatMaterial => MaterialType.ClearCoat,
            Eltador.Cad.Materials.FoliageMaterial => MaterialType.Foliage,
            Eltador.Cad.Materials.GrassMaterial => MaterialType.Grass,
            Eltador.Cad.Materials.WaterMaterial => MaterialType.Water,
            _ => MaterialType.Default
        };
        // Plain roughness gives its value and textured roughness its fallback; without reflection
        // settings the roughness is 0.
        message.Roughness = (float)(reflection?.Roughness switch
        {
            Eltador.Cad.Materials.PlainRoughnessSettings plain => plain.Roughness,
            Eltador.Cad.Materials.TextureRoughnessSettings texture => texture.RoughnessFallback,
            _ => 0
        });
        message.Specular = (float)(reflection?.Specular ?? 0);
        // Metallic is read only from full reflection settings and is 0 otherwise.
        message.Metallic = (float)((reflection as Eltador.Cad.Materials.FullReflectionSettings)?.Metallic ?? 0);
        if (transparency is Eltador.Cad.Materials.AlphaTransparencySettings alpha)
            (message.Opacity, message.Refraction) = ((float)alpha.Opacity, (float)alpha.RefractiveIndex);
        // Image fade applies only to a colored texture albedo.
        if (material.Albedo is Eltador.Cad.Materials.ColoredTextureAlbedoSettings colored)
            message.ImageFade = (float)colored.ImageFade;
        // The viewer reads textures from files: those the material names by path.
        var albedoTexture = material.Albedo switch
        {
            Eltador.Cad.Materials.TextureAlbedoSettings settings => settings.Texture,
            Eltador.Cad.Materials.ColoredTextureAlbedoSettings settings => settings.Texture,
            _ => null
        };
        // Only an image texture whose source is a file path is sent. Other textures are dropped,
        // and the albedo color still applies.
        if (albedoTexture is Eltador.Cad.Materials.ImageTexture { ImageSource: Eltador.Cad.Materials.FilepathTextureSource file } image)
            message.Textures.Add(new CyreLor.Texture { Filepath = file.Filepath, Brightness = (float)image.Brightness, IsInverted = image.IsInverted });
        return message;
    }

    /// <summary>The 3x3 part row by row (GlmSharp's fields are column, then row) and the translation.</summary>
    private static ApiTransform ToTransform(dmat4 m) => new()
    {
        Matrix = new ApiMatrix
        {
            M00 = (float)m.m00, M01 = (float)m.m10, M02 = (float)m.m20,
            M10 = (float)m.m01, M11 = (float)m.m11, M12 = (float)m.m21,
            M20 = (float)m.m02, M21 = (float)m.m12, M22 = (float)m.m22
        },
        Offset = new ApiVector { X = (float)m.m30, Y = (float)m.m31, Z = (float)m.m32 }
    };

    /// <summary>
    /// Accepts progress reports and disposal and does nothing with either.
    /// </summary>
    private sealed class NoProgress : IExportProgress
    {
        public void ReportProgress(ProgressInfo progress) { }
        public void Dispose() { }
    }
}
