/*
 * Walks a 3D design model and turns it into an exported scene tree. The root definition holds one
 * instance per top-level component instance, group and image, then a container for loose faces,
 * and optionally a container for scattered copies. Definitions go through GetOrParse and are
 * cached in a shared definitions collection, so every instance of a definition points to one
 * exported definition. ParseDefinition picks the first matching kind (linked file, light, sound,
 * library asset, plain geometry) and recurses through ParseInstances for nested content.
 * Everything below the root stays in model inches with Z up, and only the root transformation
 * converts to meters with Y up.
 */
namespace Eltador.Sketchup.Plugin.RenderingSync.Geometry;

using Eltador.Daily.Feature;
using Eltador.Daily.Feature.Util;
using Eltador.Cad.Assets;
using Eltador.Cad.ExportedWorld;
using Eltador.FileSystem;
using Eltador.Sketchup.Plugin.Assets;
using Eltador.Sketchup.Plugin.Materials;
using Eltador.Sketchup.Plugin.RenderingSync.Lights;
using Eltador.Sketchup.SketchupApi;
using Eltador.Sketchup.SketchupApi.Geom;
using Eltador.Sketchup.SketchupApi.NativeImpl;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.UnitConversion;
using Eltador.WorldExport;
using GlmSharp;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;

/// <summary>
/// Parser that converts SketchUp geometry and components into Eltador world format.
/// </summary>
public class SketchupGeometryParser
{
    /// <summary>
    /// Columns are X, -Z and Y, so a model point (x, y, z) maps to (x, z, -y). For example, model
    /// up (0, 0, 1) becomes (0, 1, 0), which turns a Z-up model into a Y-up scene.
    /// </summary>
    public static dmat3 WorldRotation { get; } = new dmat3(dvec3.UnitX, -dvec3.UnitZ, dvec3.UnitY);

    /// <summary>
    /// Transformation from the SketchUp world (which is in inches) to the Eltador world (which is in meters).
    /// </summary>
    public static dmat4 WorldTransformation { get; } =
        dmat4.Scale(LengthUnitConverter.InchToMeter(1.0)) * new dmat4(WorldRotation);
    /// <summary>
    /// Exact inverse of WorldTransformation. The columns X, Z and -Y map (x, y, z) to (x, -z, y),
    /// which undoes the rotation, and the uniform scale by inches per meter undoes the 0.0254
    /// factor. Because the scale is uniform, the order of scale and rotation does not matter, but
    /// both matrices must change together.
    /// </summary>
    public static dmat4 WorldTransformationInverse { get; } =
        dmat4.Scale(LengthUnitConverter.MeterToInch(1.0)) *
        new dmat4(dvec4.UnitX, dvec4.UnitZ, -dvec4.UnitY, dvec4.UnitW);

    /// <summary>
    /// Supplies the edit transform of a container. Faces are multiplied by its inverse and instance
    /// transforms by the transform itself, so the two cancel and must stay paired.
    /// </summary>
    readonly IEditTransformCache _editTransformCache;
    readonly SerializedLightAttributesSerializer _lightAttributesSerializer;
    readonly SerializedSoundAttributesSerializer _soundAttributesSerializer;
    readonly ISerializedExternalDocumentAttributesSerializer _externalDocumentAttributesSerializer;
    readonly AssetAttributeSerializer _assetAttributeSerializer;
    /// <summary>
    /// Turns model ids, materials and layers into export ids. A parser for a linked file gets its
    /// own generator, which also collects the materials it was asked for.
    /// </summary>
    readonly ISketchupExportIdGenerator _exportIdGenerator;
    /// <summary>
    /// May be null, as in the nested parser built by ParseExternalDocument; in that case linked
    /// files are not followed.
    /// </summary>
    readonly IFileSystemProvider _fileSystemProvider;
    readonly ISketchupMaterialParser _materialParser;
    readonly IEltadorAssetManager _assetManager;
    /// <summary>
    /// Also null in the nested parser; it is only used after the file system check has passed.
    /// </summary>
    readonly ISketchupNativeModelLoader _nativeModelLoader;
    readonly ParametricOptionsSerializer _parametricOptionsSerializer;
    readonly IExternalDocumentFileWatchers _externalDocumentFileWatchers;
    readonly ILogger _logger;

    /// <summary>
    /// Joins a linked file's unique id to each persistent id, e.g. "abc" and "42" give "abc_42".
    /// </summary>
    const string ExternalModelSeparator = "_";

    /// <summary>
    /// Constructs a new geometry parser with necessary dependencies.
    /// </summary>
    public SketchupGeometryParser(
        IEditTransformCache editTransformCache,
        SerializedLightAttributesSerializer lightAttributesSerializer,
        SerializedSoundAttributesSerializer soundAttributesSerializer,
        ISerializedExternalDocumentAttributesSerializer externalDocumentAttributesSerializer,
        AssetAttributeSerializer assetAttributeSerializer,
        ISketchupExportIdGenerator exportIdGenerator,
        IFileSystemProvider fileSystemProvider,
        ISketchupMaterialParser materialParser,
        IEltadorAssetManager assetManager,
        ISketchupNativeModelLoader nativeModelLoader,
        ParametricOptionsSerializer parametricOptionsSerializer,
        IExternalDocumentFileWatchers externalDocumentFileWatchers,
        ILogger logger)
    {
        _editTransformCache = editTransformCache;
        _lightAttributesSerializer = lightAttributesSerializer;
        _soundAttributesSerializer = soundAttributesSerializer;
        _externalDocumentAttributesSerializer = externalDocumentAttributesSerializer;
        _assetAttributeSerializer = assetAttributeSerializer;
        _exportIdGenerator = exportIdGenerator;
        _fileSystemProvider = fileSystemProvider;
        _materialParser = materialParser;
        _assetManager = assetManager;
        _nativeModelLoader = nativeModelLoader;
        _parametricOptionsSerializer = parametricOptionsSerializer;
        _externalDocumentFileWatchers = externalDocumentFileWatchers;
        _logger = logger;
    }

    /// <summary>
    /// Parses the complete model, including its skattered instances, into a root instance.
    /// </summary>
    /// <param name="model"> The model to parse. </param>
    /// <param name="progress"> Optional function for reporting progress. </param>
    /// <param name="addSkatterInstances">
    /// If set to true, the skattered instances are added to the root definition in a global skatter container instance.
    /// </param>
    /// <param name="externalDocumentUniqueId">
    /// If set, the persistent ids of parsed instances are prefixed with this string.
    /// </param>
    /// <param name="cancellationToken"> Cancellation token. </param>
    public ExportedModelInstance ParseCompleteGeometry(
        IModel model,
        Action<Tuple<int, int>>? progress = null,
        bool addSkatterInstances = true,
        string? externalDocumentUniqueId = null,
        CancellationToken cancellationToken = default)
    {
        // A fresh collection per call, so definitions are cached only for this parse, and a nested
        // parse of a linked file gets its own collection.
        var componentDefinitions = new SimpleComponentDefinitions();
        // The total is the model's whole definition list, whether or not each definition is
        // reached during the parse.
        var numComponents = model.Definitions().Length;
        var finished = 0;

        if (progress != null)
        {
            // Runs each time a definition is added to the cache, so progress advances per parsed
            // definition, e.g. (1, 40), (2, 40). The handler also makes each addition a
            // cancellation point.
            componentDefinitions.DefinitionAdded += (sender, args) =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                progress(new Tuple<int, int>(++finished, numComponents));
            };
        }
        // The entities and the skatter proxies share componentDefinitions, so a definition used by
        // both normal instances and scattered copies is parsed only once.
        var geometry = ParseTopLevelEntities(
            ExportId.SpecialRootDefinition,
            componentDefinitions, 
            model.Entities,
            externalDocumentUniqueId,
            cancellationToken);
        var skatteredInstances = ParseSkatteredProxies(model, componentDefinitions, cancellationToken);

        if (addSkatterInstances)
        {
            var skatterInstance = CreateGlobalSkatterInstance(skatteredInstances);
            // Records are immutable, so the root definition is rebuilt with the skatter container
            // appended after the ungrouped geometry container.
            geometry = geometry with
            {
                SubInstances = geometry.SubInstances.Concat(new[] { skatterInstance }).ToArray()
            };
        }

        // Only this root carries the inch-to-meter and axis conversion; every transformation below
        // it stays in model units.
        return new ExportedModelInstance
        {
            Id = ExportId.SpecialRootInstance,
            Definition = geometry,
            Transformation = WorldTransformation,
            IsLayerVisible = true,
            IsVisible = true
        };
    }

    /// <summary>
    /// Parses all skattered definition proxies.
    /// </summary>
    public ExportedModelInstance[] ParseSkatteredProxies(IModel model, IComponentDefinitions componentDefinitions, CancellationToken cancellationToken)
    {
        // Each entry pairs a definition with the transformations of its scattered copies.
        var skatteredInstances = model.GetSkatteredInstances();
        var skatteredExportedInstances = new List<ExportedModelInstance>();

        foreach (var (definition, instances) in skatteredInstances)
        {
            var parsedDefinition = GetOrParse(componentDefinitions, definition, cancellationToken);
            // Restarts at zero for each definition, so ids are (definition id, 0), (definition id,
            // 1) and so on, and they depend on the order in which the copies are returned.
            var instanceCounter = 0;

            foreach (var instance in instances)
            {
                // Each copy is an instance of the shared parsed definition and carries the
                // definition's persistent id, so all copies of one definition share it. The
                // transformation gets the same asset anchoring as component instances.
                skatteredExportedInstances.Add(new ExportedModelInstance
                {
                    Definition = parsedDefinition,
                    Id = new ExportId(new SkatteredInstanceId(parsedDefinition.Id, instanceCounter++)),
                    PersistentId = [definition.PersistentId],
                    Transformation = GetAdjustedTransformationForAssets(parsedDefinition.Content, instance),
                    IsLayerVisible = true,
                    IsVisible = true
                });
            }
        }

        return skatteredExportedInstances.ToArray();
    }

    /// <summary>
    /// Parses all skattered instances of a single definition.
    /// </summary>
    public ExportedModelInstance[] ParseSkatteredProxies(
        IModel model, 
        IComponentDefinitions componentDefinitions, 
        IComponentDefinition definition, 
        CancellationToken cancellationToken)
    {
        var skatteredExportedInstances = new List<ExportedModelInstance>();
        var skatteredInstances = model.GetSkatteredInstances(definition);
        var parsedDefinition = GetOrParse(componentDefinitions, definition, cancellationToken);
        // The definition part of each proxy id is built directly from definition.Id.
        var definitionExportId = new ExportId(definition.Id);
        var instanceCounter = 0;

        foreach (var instance in skatteredInstances)
        {
            skatteredExportedInstances.Add(new ExportedModelInstance
            {
                Definition = parsedDefinition,
                Id = new ExportId(new SkatteredInstanceId(definitionExportId, instanceCounter++)),
                PersistentId = [definition.PersistentId],
                Transformation = GetAdjustedTransformationForAssets(parsedDefinition.Content, instance),
                IsLayerVisible = true,
                IsVisible = true
            });
        }

        return skatteredExportedInstances.ToArray();
    }

    /// <summary>
    /// Creates a global skatter container instance that contains all proxies of the skattered instances.
    /// </summary>
    ExportedModelInstance CreateGlobalSkatterInstance(ExportedModelInstance[] skatteredInstances)
    {
        // The container has no content of its own, only the proxies as sub-instances.
        var skatterContainer = new ExportedModelDefinition
        {
            SubInstances = skatteredInstances,
            Id = SketchupExportId.SkatterContainer
        };

        // An identity transform leaves the proxies' own transformations relative to the root. The
        // container is read-only and classed as ungrouped.
        return new ExportedModelInstance
        {
            Definition = skatterContainer,
            Id = SketchupExportId.SkatterContainer,
            PersistentId = [SketchupExportId.SkatterContainer.ToString()],
            SceneHierarchyPath = [SketchupExportId.SkatterContainer.ToString()],
            IsLayerVisible = true,
            IsVisible = true,
            Transformation = dmat4.Identity,
            IsReadonly = true,
            FamilyClass = FamilyClass.Ungrouped
        };
    }

    /// <summary>
    /// Parses a SketchUp face into an exported face format.
    /// </summary>
    public ExportedFace ParseFace(IFace face)
    {
        // Layer zero inside a group or component resolves to no layer here, so the face counts as
        // visible by layer.
        var effectiveLayer = GetEffectiveLayer(face);
        // Requests front and back UVQ coordinates plus normals, so both UV sets and the normals
        // can be read from the same mesh.
        var mesh = face.Mesh(PolygonMeshFlags.UVQFront | PolygonMeshFlags.UVQBack | PolygonMeshFlags.Normals);

        // Each side's UVs are scaled with that side's material, because the front and back
        // textures can have different sizes.
        return new ExportedFace
        {
            Id = _exportIdGenerator.Export(face.Id),
            Points = mesh.GetPoints(),
            Normals = mesh.GetNormals(),
            TriangleIndices = mesh.GetPolygons(),
            UvsFront = ConvertUVs(mesh.GetUvs(true), face.Material),
            UvsBack = ConvertUVs(mesh.GetUvs(false), face.BackMaterial),
            MaterialFront = _exportIdGenerator.Export(face.Material),
            MaterialBack = _exportIdGenerator.Export(face.BackMaterial),
            Layer = _exportIdGenerator.Export(effectiveLayer?.Id),
            IsLayerVisible = CalculateVisibility(effectiveLayer),
            IsVisible = face.IsVisible
        };
    }

    /// <summary>
    /// Calculates the visibility of a layer by checking the hierarchy of parent folders.
    /// </summary>
    public bool CalculateVisibility(ILayer? layer)
    {
        // With no layer, nothing can hide the element, so it counts as visible.
        if (layer == null)
        {
            return true;
        }
        // A layer is visible only if it and every folder above it are visible.
        return layer.IsVisible && CalculateVisibility(layer.Folder);
    }

    /// <summary>
    /// Walks up the folder chain and stops at the first hidden folder; e.g. a visible folder inside
    /// a hidden one yields false. Reaching a null folder, the end of the chain, yields true.
    /// </summary>
    bool CalculateVisibility(ILayerFolder? folder)
    {
        while (folder != null)
        {
            if (!folder.IsVisible)
            {
                return false;
            }
            folder = folder.GetFolder();
        }
        return true;
    }

    /// <summary>
    /// Parses a component definition into an exported model definition by parsing its content.
    /// </summary>
    ExportedModelDefinition ParseDefinition(
        ExportId id, 
        IComponentDefinitions componentDefinitions, 
        IComponentDefinition definition,
        CancellationToken cancellationToken)
    {
        // Checks run in a fixed order and the first match wins: linked file, light, sound, library
        // asset, then plain geometry. A definition tagged as a light therefore exports no faces
        // and no sub-instances.
        var parsedExternalDocument = ParseExternalDocument(definition, cancellationToken);

        if (parsedExternalDocument != null)
        {
            // The linked file's definition already carries its own export id, so the id argument
            // is not used on this path.
            return parsedExternalDocument;
        }

        var lightAttributes = _lightAttributesSerializer.ReadFrom(definition);

        if (lightAttributes != null)
        {
            return new ExportedModelDefinition
            {
                Id = id,
                Content = lightAttributes.ConvertToExportedLight(definition.PersistentId)
            };
        }

        var soundAttributes = _soundAttributesSerializer.ReadFrom(definition);

        if (soundAttributes != null)
        {
            return new ExportedModelDefinition
            {
                Id = id,
                Content = soundAttributes.ConvertToExportedSound()
            };
        }

        var assetAttributeParseResult = _assetAttributeSerializer.ReadFrom(definition);

        if (assetAttributeParseResult != null)
        {
            // The attribute yields the asset id and the kind of source it comes from. The
            // definition's entities are not parsed on this path.
            var (assetId, assetSourceType) = assetAttributeParseResult.Value;
            return new ExportedModelDefinition
            {
                Id = id,
                Content = new ExportedAsset { Id = assetId, Source = assetSourceType }
            };
        }
        
        // Faces come from the definition's own entities. Nested instances recurse through
        // ParseInstances, which can reach GetOrParse again.
        var geometry = ParseGeometry(definition.Entities, definition.Behavior);
        var instances = ParseInstances(componentDefinitions, definition.Entities, cancellationToken);

        return new ExportedModelDefinition
        {
            Id = id,
            Content = geometry,
            SubInstances = instances
        };
    }

    /// <summary>
    /// Parses geometry from a entity container.
    /// </summary>
    ExportedGeometry ParseGeometry(IEntities entities, IBehavior? behaviour = null)
    {
        // Only faces directly in this container are taken; faces inside nested groups and
        // instances are parsed with their own definitions.
        var faces = entities.ToArray().OfType<IFace>().Select(ParseFace).ToArray();
        // If the container is open for editing, its geometry arrives in edited coordinates.
        // Multiplying by the inverse edit transform puts the faces back into definition space, and
        // the instance side multiplies by the edit transform to cancel it.
        var transformationInverse = _editTransformCache.GetEditTransform(entities.Parent).Inverse;

        // Exact comparison; in the common identity case, copying every face is skipped.
        if (transformationInverse != dmat4.Identity)
        {
            faces = Array.ConvertAll(
                faces,
                face => GeometryHelperFunctions.CreateTransformed(face, transformationInverse));
        }

        // Containers parsed without a behaviour, such as loose top-level geometry, never
        // billboard.
        var billboardConfiguration = BillboardConfiguration.None;
        if (behaviour != null)
        {
            billboardConfiguration = GetBillboardConfiguration(behaviour);
        }

        return new ExportedGeometry
        {
            Faces = faces,
            BillboardConfiguration = billboardConfiguration
        };
    }

    /// <summary>
    /// Converts UV coordinates from SketchUp format to Eltador format.
    /// </summary>
    /// <remarks>
    /// For textured materials the UVs are scaled by the texture dimensions.
    /// For untextured faces, we convert from inches to meters.
    /// </remarks>
    vec2[]? ConvertUVs(vec2[]? uvs, IMaterial? material)
    {
        // A missing UV set stays null instead of becoming an empty array.
        if (uvs == null)
        {
            return null;
        }

        // For textured materials, UVs are multiplied by the texture size; e.g. (0.5, 0.25) on a
        // 512 by 256 texture gives (256, 64). Untextured UVs are converted to meters instead, e.g.
        // 10 becomes 0.254.
        if (material?.Texture != null)
        {
            var texture = material.Texture;
            var scaleX = (double)texture.Width;
            var scaleY = (double)texture.Height;

            return Array.ConvertAll(uvs, uv => new vec2((float)(uv.x * scaleX), (float)(uv.y * scaleY)));
        }

        // Convert inches to meters for untextured materials
        return Array.ConvertAll(uvs, uv => (vec2)new dvec2(
            LengthUnitConverter.InchToMeter(uv.x),
            LengthUnitConverter.InchToMeter(uv.y)));
    }

    /// <summary>
    /// Parses all entities from a container (groups, component instances, images and geometry not rooted 
    /// in a group or component instance) containing top entities of a component or the model.
    /// </summary>
    ExportedModelDefinition ParseTopLevelEntities(
        ExportId id, 
        IComponentDefinitions componentDefinitions,
        IEntities entities,
        string? externalDocumentUniqueId,
        CancellationToken cancellationToken)
    {
        // When a unique id is given, persistent ids of the parsed instances get the linked-file
        // prefix; the ungrouped container's id does not.
        var parsedInstances = ParseInstances(componentDefinitions, entities, cancellationToken, externalDocumentUniqueId);
        var ungroupedGeometry = ParseUngroupedGeometry(entities);

        // The ungrouped container is always appended last, even when there are no loose faces.
        // ParseExternalDocument relies on exactly one such container being present.
        return new ExportedModelDefinition
        {
            Id = id,
            SubInstances = [.. parsedInstances, ungroupedGeometry]
        };
    }

    /// <summary>
    /// Parses geometry that is not rooted in groups or component instances to a container "instance" grouping those.
    /// </summary>
    ExportedModelInstance ParseUngroupedGeometry(IEntities entities)
    {
        // Parsed without a behaviour, so loose geometry is never billboarded. This definition is
        // not stored in the definitions cache.
        var modelDefinition = new ExportedModelDefinition
        {
            Id = SketchupExportId.UngroupedGeometryContainer,
            Content = ParseGeometry(entities)
        };

        // The identity transform keeps loose faces in the coordinates of the containing entities.
        return new ExportedModelInstance
        {
            Id = SketchupExportId.UngroupedGeometryContainer,
            PersistentId = [SketchupExportId.UngroupedGeometryContainer.ToString()],
            SceneHierarchyPath = [SketchupExportId.UngroupedGeometryContainer.ToString()],
            Definition = modelDefinition,
            Transformation = dmat4.Identity,
            IsLayerVisible = true,
            IsVisible = true
        };
    }

    /// <summary>
    /// Parses all component instances, groups and images of an entity container.
    /// </summary>
    public ExportedModelInstance[] ParseInstances(
        IComponentDefinitions componentDefinitions, 
        IEntities entities,
        CancellationToken cancellationToken,
        string? externalDocumentUniqueId = null)
    {
        // Copied once so the three kind filters below all work on the same snapshot.
        var sketchUpElements = entities.ToArray();
        // Child instances of an edited container get the same inverse edit transform as its faces,
        // which keeps nested transforms consistent.
        var entityTransformationInverse = _editTransformCache.GetEditTransform(entities.Parent).Inverse;
        var exportedModels = new List<ExportedModelInstance>();
        // With a unique id of "abc" the prefix is "abc_". Without one, the prefix is empty and
        // persistent ids stay as they are.
        var persistentIdPrefix = externalDocumentUniqueId == null ? "" : externalDocumentUniqueId + ExternalModelSeparator;

        // Component instances with any NaN entry in their transformation are skipped; groups and
        // images are not filtered this way.
        foreach (var instance in sketchUpElements.OfType<IComponentInstance>().Where(instance => instance.Transformation.All(x => !double.IsNaN(x))))
        {
            var exportedInstance = ParseInstance(componentDefinitions, instance, cancellationToken, persistentIdPrefix);
            // The inverse is multiplied on the left, so it acts after the instance's own
            // transformation, in the parent's space.
            exportedInstance = exportedInstance with { Transformation = entityTransformationInverse * exportedInstance.Transformation };
            exportedModels.Add(exportedInstance);
        }

        // Output is ordered by kind (component instances, then groups, then images), not by order
        // in the model.
        foreach (var group in sketchUpElements.OfType<IGroup>())
        {
            var exportedInstance = ParseGroup(componentDefinitions, group, cancellationToken, persistentIdPrefix);
            exportedInstance = exportedInstance with { Transformation = entityTransformationInverse * exportedInstance.Transformation };
            exportedModels.Add(exportedInstance);
        }

        foreach (var image in sketchUpElements.OfType<IImage>())
        {
            // Images get no persistent id prefix, because ParseImage takes none.
            var exportedInstance = ParseImage(componentDefinitions, image, cancellationToken);
            exportedInstance = exportedInstance with { Transformation = entityTransformationInverse * exportedInstance.Transformation };
            exportedModels.Add(exportedInstance);
        }
        return exportedModels.ToArray();
    }

    /// <summary>
    /// Parses a SketchUp component instance into an exported model instance.
    /// </summary>
    public ExportedModelInstance ParseInstance(
        IComponentDefinitions componentDefinitions, 
        IComponentInstance instance, 
        CancellationToken cancellationToken,
        string persistentIdPrefix = "")
    {
        // Shared definitions are parsed once, and all instances of a definition point to the same
        // exported definition.
        var exportedModel = GetOrParse(componentDefinitions, instance.Definition, cancellationToken);
        // This edit transform is the counterpart of the inverse applied to the definition's faces
        // in ParseGeometry; together they cancel.
        var transformation = instance.Transformation * _editTransformCache.GetEditTransform(instance.Definition);
        var layer = GetEffectiveLayer(instance);
        var assetParametricOptionsData = _parametricOptionsSerializer.ReadFrom(instance);
        var materialFront = _exportIdGenerator.Export(instance.Material);
        var instanceId = _exportIdGenerator.Export(instance.Id);
        // For example, an instance named "Chair 1" of definition "Chair" shows as "Chair 1
        // <Chair>", and an unnamed one as "<Chair>".
        var suffix = $"<{instance.Definition.Name}>";
        var displayName = string.IsNullOrWhiteSpace(instance.Name) ? suffix : $"{instance.Name} {suffix}";

        // The instance's single material is exported as both front and back material, and GroupId
        // reuses the instance id. Instances whose definition comes from a linked file are marked
        // read-only.
        return new ExportedModelInstance
        {
            Id = instanceId,
            PersistentId = [persistentIdPrefix + instance.PersistentId],
            SceneHierarchyPath = [displayName],
            GroupId = instanceId,
            Definition = exportedModel,
            FrontMaterial = materialFront,
            BackMaterial = materialFront,
            Layer = _exportIdGenerator.Export(layer?.Id),
            LayerName = layer?.Name ?? string.Empty,
            Transformation = GetAdjustedTransformationForAssets(exportedModel.Content, transformation),
            IsLayerVisible = CalculateVisibility(layer),
            IsVisible = instance.IsVisible,
            IsReadonly = exportedModel.Content is ExportedGeometryFromExternalDocument,
            AssetParametricOptionsData = assetParametricOptionsData,
        };
    }

    /// <summary>
    /// Parses a SketchUp group into an exported model instance.
    /// </summary>
    public ExportedModelInstance ParseGroup(
        IComponentDefinitions componentDefinitions, 
        IGroup group, 
        CancellationToken cancellationToken,
        string? persistentIdPrefix = null)
    {
        var layer = GetEffectiveLayer(group);
        var exportedModel = GetOrParse(componentDefinitions, group.Definition, cancellationToken);
        var familyClass = default(FamilyClass);

        // Groups on these two layers are classed as terrain; all others keep the default family
        // class.
        if (layer?.Name is "Location Snapshot" or "Location Terrain") 
        {
            familyClass = FamilyClass.Terrain;
        }
        
        var materialFront = _exportIdGenerator.Export(group.Material);
        // An unnamed or whitespace-named group falls back to its definition's name.
        var sceneHirarchyPath = string.IsNullOrWhiteSpace(group.Name) ? group.Definition.Name : group.Name;

        // A null prefix concatenates as an empty string, so the persistent id is then just the
        // group's own id. Unlike component instances, groups get no asset anchoring.
        return new ExportedModelInstance
        {
            Id = _exportIdGenerator.Export(group.Id),
            PersistentId = [persistentIdPrefix + group.PersistentId],
            SceneHierarchyPath = [sceneHirarchyPath],
            Definition = exportedModel,
            FrontMaterial = materialFront,
            BackMaterial = materialFront,
            Layer = _exportIdGenerator.Export(layer?.Id),
            LayerName = layer?.Name ?? string.Empty,
            Transformation = group.Transformation * _editTransformCache.GetEditTransform(group.Definition),
            IsLayerVisible = CalculateVisibility(layer),
            IsVisible = group.IsVisible,
            FamilyClass = familyClass,
        };
    }

    /// <summary>
    /// Parses a SketchUp image placement into an exported model instance.
    /// </summary>
    public ExportedModelInstance ParseImage(
        IComponentDefinitions componentDefinitions, 
        IImage image, 
        CancellationToken cancellationToken)
    {
        // The definition is looked up from the model and assumed to exist, then cached like any
        // other through GetOrParse.
        var definition = image.Model.GetDefinitionOfEntity(image)!;
        var layer = GetEffectiveLayer(image);

        // Images carry no material, group id or parametric data. The scene path is "Image_"
        // followed by the persistent id.
        return new ExportedModelInstance
        {
            Id = _exportIdGenerator.Export(image.Id),
            PersistentId = [image.PersistentId],
            SceneHierarchyPath = [$"Image_{image.PersistentId}"],
            Definition = GetOrParse(componentDefinitions, definition, cancellationToken),
            Transformation = image.Transformation * _editTransformCache.GetEditTransform(definition),
            Layer = _exportIdGenerator.Export(layer?.Id),
            LayerName = layer?.Name ?? string.Empty,
            IsLayerVisible = CalculateVisibility(layer),
            IsVisible = image.IsVisible
        };
    }

    /// <summary>
    /// Parses an external SketchUp document into an exported model definition.
    /// </summary>
    /// <returns> The parsed external document, null if the export wasn't possible. </returns>
    public ExportedModelDefinition? ParseExternalDocument(
        IComponentDefinition definition, 
        CancellationToken cancellationToken)
    {
        // A parser built for a linked file has no file system provider. Links inside a linked file
        // are therefore not followed, and those definitions fall through to the other kinds.
        if (_fileSystemProvider == null)
        {
            return null;
        }
        // Reads the linked file path stored on the definition. If there is no path or the file
        // does not exist, the definition falls back to regular parsing.
        var externalDocumentFile = _externalDocumentAttributesSerializer.ReadFrom(definition);

        if (externalDocumentFile is null || !_fileSystemProvider.Exists(externalDocumentFile))
        {
            return null;
        }
        // Registered before loading, so the file is watched even if loading fails below.
        _externalDocumentFileWatchers.AddFileWatcher(definition);

        // The generator is keyed by the holding definition's id, which keeps the linked file's ids
        // apart from this model's ids. It also records the materials the linked geometry uses.
        var sketchupExportIdGeneratorForExternalDocument = new SketchupExportIdGeneratorForExternalDocument(definition.Id.Value);
        // The nested parser reuses this parser's services but gets its own id generator and edit
        // transform cache, and null for the file system provider and model loader.
        var geometryParser = new SketchupGeometryParser(
            new DummyEditTransformCache(),
            _lightAttributesSerializer,
            _soundAttributesSerializer,
            _externalDocumentAttributesSerializer,
            _assetAttributeSerializer,
            sketchupExportIdGeneratorForExternalDocument,
            null,
            _materialParser,
            _assetManager,
            null,
            _parametricOptionsSerializer,
            _externalDocumentFileWatchers,
            _logger);

        try
        {
            // The loaded model is disposed when this block ends, after both geometry and materials
            // have been parsed.
            using var document = _nativeModelLoader.LoadModel(externalDocumentFile);
            // Scattered copies are left out, and every persistent id inside is prefixed with the
            // holding definition's persistent id.
            var exportedParentInstance = geometryParser.ParseCompleteGeometry(
                document,
                addSkatterInstances: false,
                externalDocumentUniqueId: definition.PersistentId,
                cancellationToken: cancellationToken);

            // Must run after the geometry parse, because the requested materials are only
            // collected while faces are exported.
            var materialsOfExternalDocument = _materialParser.ParseAllMaterialsFromExternalDocument(sketchupExportIdGeneratorForExternalDocument.RequestedMaterials, sketchupExportIdGeneratorForExternalDocument!, definition.PersistentId, cancellationToken);

            // Single throws unless exactly one ungrouped container is present, which
            // ParseTopLevelEntities guarantees by always appending one.
            var externalDocumentContainerModel = exportedParentInstance.Definition.SubInstances.Single(SketchupExportId.IsUngroupedGeometryContainer);

            // also use the billboard configuration of the definition holding the external document 
            var billboardConfiguration = GetBillboardConfiguration(definition.Behavior);
            // The cast holds because ParseUngroupedGeometry always stores an ExportedGeometry
            // there.
            var exportedGeometry = (ExportedGeometry)externalDocumentContainerModel.Definition.Content;
            var geometry = new ExportedGeometryFromExternalDocument
            {
                Faces = exportedGeometry.Faces,
                BillboardConfiguration = billboardConfiguration,
                FileName = externalDocumentFile,
                Materials = materialsOfExternalDocument,
            };

            // Every definition in the linked tree with plain geometry content is rewritten as
            // linked-file geometry with the same faces, file name and materials; the other two
            // updaters leave their items unchanged. These nested definitions get no billboard
            // setting; only the returned root does.
            var modifiableWorldTree = new ModifiableWorldTree(exportedParentInstance);
            modifiableWorldTree.UpdateAll(
                x => x.Content is not ExportedGeometry y ? x : x with
                {
                    Content = new ExportedGeometryFromExternalDocument
                    {
                        Faces = y.Faces,
                        FileName = externalDocumentFile,
                        Materials = materialsOfExternalDocument,
                    }
                },
                x => x,
                x => x);

            // the root definition of the external document gets the id of the definition holding the external document
            return modifiableWorldTree.RootInstance.Definition with { Id = _exportIdGenerator.Export(definition.Id), Content = geometry };
        }
        catch (DocumentLoadException ex)
        {
            // Only load failures are caught. The holding definition is then parsed as a light,
            // sound, asset or plain geometry instead, and other exceptions propagate.
            _logger.LogException(ex);
            return null;
        }
    }

    /// <summary>
    /// The cache is keyed by the exported definition id. A definition is stored only after it and
    /// all its nested definitions are parsed, so children land in the cache before their parent.
    /// </summary>
    ExportedModelDefinition GetOrParse(
        IComponentDefinitions componentDefinitions, 
        IComponentDefinition definition,
        CancellationToken cancellationToken)
    {
        var persistentDefinitionId = definition.Id;
        var exportedDefinitionId = _exportIdGenerator.Export(persistentDefinitionId);

        if (componentDefinitions.TryGetValue(exportedDefinitionId, out var result))
        {
            return result;
        }

        result = ParseDefinition(exportedDefinitionId, componentDefinitions, definition, cancellationToken);
        componentDefinitions[exportedDefinitionId] = result;
        return result;
    }

    ILayer? GetEffectiveLayer(IDrawingElement element)
    {
        // Deleted elements report no layer.
        if (element.IsDeleted)
        {
            return null;
        }

        var result = element.Layer;

        // Layer zero on a nested element returns null, so the element carries no layer id and is
        // not hidden by layer; only top-level elements keep layer zero.
        if (result is { IsLayerZero: true } && !element.IsTopLevel)
        {
            return null;
        }

        return result;
    }

    BillboardConfiguration GetBillboardConfiguration(IBehavior behaviour)
    {
        // ShadowsFaceSun only matters for camera-facing elements; without AlwaysFaceCamera the
        // result is None regardless.
        if (!behaviour.AlwaysFaceCamera)
        {
            return BillboardConfiguration.None;
        }
        if (!behaviour.ShadowsFaceSun)
        {
            return BillboardConfiguration.CameraFacingBillboard;
        }
        return BillboardConfiguration.CameraFacingBillboardWithShadows;
    }
    
    /// <summary>
    /// Adjusts the transformation of geometry from assets based on asset anchor type.
    /// </summary>
    dmat4 GetAdjustedTransformationForAssets(ExportedModelContent content, dmat4 baseTransformation)
    {
        // Library assets take their transformation from the asset manager. This adjustment is
        // applied to component instances and skatter proxies, not to groups or images.
        if (content is ExportedAsset)
        {
            return _assetManager.GetTransformation(baseTransformation);
        }

        return baseTransformation;
    }
}
