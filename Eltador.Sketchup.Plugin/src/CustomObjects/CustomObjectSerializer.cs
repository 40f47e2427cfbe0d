/*
 * Moves rendering objects between their in-memory form and the attribute data stored on component
 * definitions. Write picks a branch by the object's runtime type, converts the object to its
 * attribute form, stores it through the matching attribute serializer, and then replaces the
 * definition's geometry with a placeholder shape. Read tries the light, sound and
 * external-document serializers in that order and converts the first hit back. ToContent reuses
 * the same conversion to build export content. Lengths are meters in memory and inches in
 * attributes.
 */
using System;
using Eltador.Cad.CustomObjects;
using Eltador.Cad.ExportedWorld;
using Eltador.Sketchup.Plugin.DependencyInjection;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.Plugin.RenderingSync.Lights;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.UnitConversion;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects
{
    public class CustomObjectSerializer : ICustomObjectSerializer
    {
        /// <summary>
        /// There is one attribute serializer per object kind, and each is reached only through its
        /// own branch in Read and Write.
        /// </summary>
        private readonly SerializedLightAttributesSerializer _lightAttributesSerializer;
        private readonly SerializedSoundAttributesSerializer _soundAttributesSerializer;
        private readonly SerializedExternalDocumentAttributesSerializer _externalDocumentAttributesSerializer;
        /// <summary>
        /// Supplies the per-object strategy whose CreateProxyGeometry returns the placeholder mesh
        /// written into the definition.
        /// </summary>
        private readonly ICustomObjectStrategyFactory _customObjectStrategyFactory;
        /// <summary>
        /// Used only to open an external document's model and read its bounds.
        /// </summary>
        private readonly ISketchupNativeModelLoader _nativeModelLoader;

        /// <summary>
        /// All dependencies come from the caller and are stored unchanged, with no null checks.
        /// </summary>
        public CustomObjectSerializer(SerializedLightAttributesSerializer lightAttributesSerializer, SerializedSoundAttributesSerializer soundAttributesSerializer,
            SerializedExternalDocumentAttributesSerializer externalDocumentAttributesSerializer, ICustomObjectStrategyFactory customObjectStrategyFactory, 
            ISketchupNativeModelLoader nativeModelLoader)
        {
            _lightAttributesSerializer = lightAttributesSerializer;
            _soundAttributesSerializer = soundAttributesSerializer;
            _externalDocumentAttributesSerializer = externalDocumentAttributesSerializer;
            _customObjectStrategyFactory = customObjectStrategyFactory;
            _nativeModelLoader = nativeModelLoader;
        }
        /// <summary>
        /// Converts through the same attribute form used for storage, so exported values get the
        /// same meter-to-inch length conversion that Write applies. Only lights use persistentId.
        /// An ExternalDocument, or any other kind, falls to the default branch and throws.
        /// </summary>
        public ExportedModelContent ToContent(CustomObject data, String persistentId)
        {
            switch (data)
            {
                case Light light:
                    return Serialize(light).ConvertToExportedLight(persistentId);
                case Sound sound:
                    return Serialize(sound).ConvertToExportedSound();
                default:
                    throw new ArgumentOutOfRangeException(nameof(data), data, null);
            }
        }

        /// <summary>
        /// Each branch writes the attributes first and then overwrites the definition's entities,
        /// so whatever geometry the definition held before is replaced. An unknown kind throws
        /// before anything is written.
        /// </summary>
        public void Write(IComponentDefinition definition, CustomObject data)
        {
            switch (data)
            {
                case Light light:
                    var serializedLight = Serialize(light);
                    _lightAttributesSerializer.WriteTo(definition, serializedLight);
                    var proxyGeometry = _customObjectStrategyFactory.CreateStrategy(light).CreateProxyGeometry();
                    definition.Entities.ClearAndAddFaces(proxyGeometry.Vertices, proxyGeometry.Indices);
                    // Lights lock both uniform and non-uniform scaling, so their placeholder
                    // cannot be rescaled in the model.
                    definition.Behavior.NoScaleMask = ScaleMask.UniformScaling | ScaleMask.NonUniformScaling;
                    break;
                case Sound sound:
                    var serializedSound = Serialize(sound);
                    _soundAttributesSerializer.WriteTo(definition, serializedSound);
                    var proxyGeometrySound = _customObjectStrategyFactory.CreateStrategy(sound).CreateProxyGeometry();
                    definition.Entities.ClearAndAddFaces(proxyGeometrySound.Vertices, proxyGeometrySound.Indices);
                    // Sounds lock only non-uniform scaling, which leaves uniform scaling allowed.
                    // Their placeholder is also set to always face the camera.
                    definition.Behavior.NoScaleMask = ScaleMask.NonUniformScaling;
                    definition.Behavior.AlwaysFaceCamera = true;
                    break;
                case ExternalDocument externalDocument:
                    var serializedExternalDocument = Serialize(externalDocument);
                    _externalDocumentAttributesSerializer.WriteTo(definition, serializedExternalDocument);
                    // Unlike lights and sounds, the placeholder here is built from the referenced
                    // model's bounds, so the file at Filepath must be loadable when Write runs.
                    RewriteExternalDocumentDefinition(definition, externalDocument);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(data));
            }
        }

        /// <summary>
        /// Public, so callers can rebuild the box from a document without rewriting its attributes.
        /// </summary>
        public void RewriteExternalDocumentDefinition(IComponentDefinition definition, ExternalDocument document)
        {
            Tuple<dvec3, dvec3> GetBounds(string filename)
            {
                // The using declaration disposes the loaded model when the local function returns,
                // which is after Bounds has been read. The tuple is deconstructed below as (min,
                // max).
                using var model = _nativeModelLoader.LoadModel(filename);
                return model.Bounds;
            }

            var (min, max) = GetBounds(document.Filepath);
            // Empty arrays add no faces, so the definition's visible shape comes from the box
            // edges added next, spanning min to max.
            definition.Entities.ClearAndAddFaces(Array.Empty<dvec3>(), Array.Empty<int>());
            definition.Entities.AddBoundingBoxEdges(min, max);
        }

        /// <summary>
        /// Order matters: a definition carrying light attributes is returned as a light even if
        /// sound or document attributes are also present. Returns null when none of the three
        /// serializers finds data, so callers must handle definitions that hold no custom object.
        /// </summary>
        public CustomObject? Read(IComponentDefinition definition)
        {
            var light = _lightAttributesSerializer.ReadFrom(definition);
            if (light != null)
            {
                return ToCustomObject(light);
            }

            var sound = _soundAttributesSerializer.ReadFrom(definition);
            if (sound != null)
            {
                return ToCustomObject(sound);
            }

            var externalDocument = _externalDocumentAttributesSerializer.ReadFrom(definition);
            if (externalDocument != null)
            {
                return ToCustomObject(externalDocument);
            }

            return null;
        }

        /// <summary>
        /// Inverse of Serialize(Light): lengths stored in inches come back in meters, so a stored
        /// LinearLight Length of 39.37 inches yields about 1 m. Point-light radius and spot beam
        /// angle are copied unchanged in both directions. Disk and rectangular lights put
        /// LuminousPower in the Luminosity field, while the others put LuminousIntensity there.
        /// </summary>
        private static Light ToCustomObject(SerializedLight light)
        {
            return light switch
            {
                SerializedDiskLight serializedDiskLight => new DiskLight
                {
                    LuminousPower = serializedDiskLight.Luminosity,
                    LightSourceRadius = LengthUnitConverter.InchToMeter(serializedDiskLight.LightSourceRadius)
                },
                SerializedIesLight serializedIesLight => new IesLight
                {
                    LuminousIntensity = serializedIesLight.Luminosity,
                    IesFileContent = serializedIesLight.IesData,
                    FilenameHint = serializedIesLight.OriginalIesFile
                },
                SerializedLinearLight serializedLinearLight => new LinearLight
                {
                    LuminousIntensity = serializedLinearLight.Luminosity,
                    Length = LengthUnitConverter.InchToMeter(serializedLinearLight.Length)
                },
                SerializedPointLight serializedPointLight => new SphericalLight
                {
                    LuminousIntensity = serializedPointLight.Luminosity,
                    LightSourceRadius = serializedPointLight.LightSourceRadius
                },
                SerializedRectangularLight serializedRectangularLight => new RectangularLight
                {
                    LuminousPower = serializedRectangularLight.Luminosity,
                    Length = LengthUnitConverter.InchToMeter(serializedRectangularLight.Length),
                    Width = LengthUnitConverter.InchToMeter(serializedRectangularLight.Width)
                },
                SerializedSpotLight serializedSpotLight => new SpotLight
                {
                    LuminousIntensity = serializedSpotLight.Luminosity,
                    BeamAngle = serializedSpotLight.BeamAngle
                },
                _ => throw new ArgumentOutOfRangeException(nameof(light))
            };
        }

        /// <summary>
        /// Switch cases are tried top to bottom and the first type match wins. Any Light subtype
        /// not listed throws here, so ToContent and Write throw for it as well.
        /// </summary>
        private static SerializedLight Serialize(Light light)
        {
            return light switch
            {
                DiskLight diskLight => new SerializedDiskLight
                {
                    Luminosity = diskLight.LuminousPower,
                    LightSourceRadius = LengthUnitConverter.MeterToInch(diskLight.LightSourceRadius)
                },
                IesLight iesLight => new SerializedIesLight
                {
                    Luminosity = iesLight.LuminousIntensity,
                    IesData = iesLight.IesFileContent,
                    OriginalIesFile = iesLight.FilenameHint
                },
                LinearLight linearLight => new SerializedLinearLight
                {
                    Luminosity = linearLight.LuminousIntensity,
                    Length = LengthUnitConverter.MeterToInch(linearLight.Length)
                },
                RectangularLight rectangularLight => new SerializedRectangularLight
                {
                    Luminosity = rectangularLight.LuminousPower,
                    Length = LengthUnitConverter.MeterToInch(rectangularLight.Length),
                    Width = LengthUnitConverter.MeterToInch(rectangularLight.Width)
                },
                SphericalLight spherical => new SerializedPointLight
                {
                    Luminosity = spherical.LuminousIntensity,
                    LightSourceRadius = spherical.LightSourceRadius
                },
                SpotLight spot => new SerializedSpotLight
                {
                    Luminosity = spot.LuminousIntensity,
                    BeamAngle = spot.BeamAngle
                },
                _ => throw new ArgumentOutOfRangeException(nameof(light))
            };
        }

        /// <summary>
        /// A field-by-field copy with no unit conversion, so sound distances are stored in whatever
        /// unit Sound uses.
        /// </summary>
        private static Sound ToCustomObject(SerializedSound sound)
        {
            return new Sound
            {
                Volume = sound.Volume,
                SoundFilepath = sound.SoundFile,
                DistanceAtFullVolume = sound.DistanceAtFullVolume,
                DistanceAtZeroVolume = sound.DistanceAtZeroVolume
            };
        }

        private static SerializedSound Serialize(Sound sound)
        {
            return new SerializedSound
            {
                Volume = sound.Volume,
                SoundFile = sound.SoundFilepath,
                DistanceAtFullVolume = sound.DistanceAtFullVolume,
                DistanceAtZeroVolume = sound.DistanceAtZeroVolume
            };
        }

        /// <summary>
        /// An external document is stored as nothing but its file path string.
        /// </summary>
        private static ExternalDocument ToCustomObject(string externalDocument)
        {
            return new ExternalDocument
            {
                Filepath = externalDocument
            };
        }

        private static string Serialize(ExternalDocument externalDocument)
        {
            return externalDocument.Filepath;
        }
    }
}
