/*
 * Loads a model file through the native API and exposes read-only views of its entities, bounds,
 * materials, scenes, component definitions, shadow settings and camera view. The constructor opens
 * the file and keeps the native model handle for the object's whole lifetime. Most accessors build
 * a fresh wrapper around that handle on each call instead of caching it, and Dispose releases the
 * handle. Editing, tools, selection, section planes and several queries throw
 * NotSupportedException, while model observers are accepted and ignored.
 */
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using GlmSharp;

using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl
{
    public partial class NativeSketchupModel : Disposable, IModel, IEntitiesHost
    {
        #region Type definitions

        public readonly struct ModelRef
        {
            public IntPtr Handle { get; init; }
        }

        #endregion

        #region P/Invoke

        [LibraryImport("SketchUpAPI", EntryPoint = "SUModelRelease")]
        private static partial SUResult Release(ref ModelRef model);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUModelGetEntities")]
        private static partial SUResult GetEntities(ModelRef model, out NativeEntities.EntitiesRef entities);

        #endregion

        /// <summary>
        /// Native model handle owned by this instance: set once in the constructor and passed by
        /// ref to the release call in Dispose.
        /// </summary>
        private ModelRef _model;

        /// <summary>
        /// Forces NativeApi's static constructor to run before this type is first used, so its
        /// setup always comes before any model load.
        /// </summary>
        static NativeSketchupModel()
        {
            RuntimeHelpers.RunClassConstructor(typeof(NativeApi).TypeHandle);
        }

        /// <summary>
        /// Order matters: the handle must be loaded before Materials and LayerZero read it. A
        /// failed load throws DocumentLoadException, and none of the later members are set.
        /// </summary>
        public NativeSketchupModel(string filePath)
        {
            Path = filePath;
            _model = CreateFromFile(filePath);
            Materials = new NativeMaterials(this, _model);
            Pages = new NativePages(this);
            LayerZero = NativeLayer.GetLayerZero(_model);
        }

        public long UniqueId => throw new NotSupportedException();

        public ModelRef Model => _model;

        /// <summary>
        /// Builds a new wrapper on every access, with null as its last argument.
        /// </summary>
        public IAttributeDictionaries AttributeDictionaries => new NativeAttributeDictionariesOfModel(this, _model, null);

        /// <summary>
        /// Only lookup is supported: create=true throws, and otherwise the name is looked up in a
        /// freshly built dictionaries wrapper.
        /// </summary>
        public IAttributeDictionary AttributeDictionary(string name, bool create = false)
        {
            if (create)
            {
                throw new NotSupportedException();
            }
            return AttributeDictionaries[name];
        }

        /// <summary>
        /// Returns the min and max corners of the bounding box of the top-level entities, fetched
        /// anew on every access.
        /// </summary>
        public Tuple<dvec3, dvec3> Bounds
        {
            get
            {
                GetEntities(_model, out var entitiesRef);
                var entities = new NativeEntities(this, entitiesRef, this);
                var bbox = entities.GetBoundingBox();
                return Tuple.Create(bbox.MinPoint, bbox.MaxPoint);
            }
        }

        /// <summary>
        /// Each access wraps a freshly fetched entities handle, so two reads return distinct
        /// objects over the same native collection.
        /// </summary>
        public IEntities Entities
        {
            get
            {
                GetEntities(_model, out var entitiesRef);
                return new NativeEntities(this, entitiesRef, this);
            }
        }

        public ILayers Layers => throw new NotSupportedException();

        public IPages Pages { get; }

        public dmat4 EditTransform => throw new NotSupportedException();

        public ISelection Selection => throw new NotSupportedException();

        public dvec3? RayTest(dvec3 point, dvec3 direction)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns a new view on each access; the view reads its camera from this model's handle.
        /// </summary>
        public IView ActiveView => new NativeView(this);

        /// <summary>
        /// File name without directory or extension, so "models/house.skp" gives "house".
        /// </summary>
        public string Title => System.IO.Path.GetFileNameWithoutExtension(Path);

        public string Path { get; }

        public IEntity[] GetActivePath() => throw new NotSupportedException();

        public IMaterials Materials { get; }

        public bool IsGeoreferenced => throw new NotSupportedException();

        /// <summary>
        /// Fetches the model's shadow settings on every access and never returns null, despite the
        /// nullable type.
        /// </summary>
        public IShadowInfo? ShadowInfo => NativeShadowInfo.Create(this, parent: null);

        public IRenderingOptions RenderingOptions => throw new NotSupportedException();

        public IOptionsManager Options => throw new NotSupportedException();

        public bool IsValid => throw new NotSupportedException();

        /// <summary>
        /// Model observers are accepted and discarded, unlike definitions and tools observers,
        /// which throw.
        /// </summary>
        public void AddObserver(IModelObserver observer)
        {
        }

        public void RemoveObserver(IModelObserver observer)
        {
        }

        public void AddObserver(IDefinitionsObserver observer)
        {
            throw new NotSupportedException();
        }

        public void RemoveObserver(IDefinitionsObserver observer)
        {
            throw new NotSupportedException();
        }

        public void AddObserver(IToolsObserver observer)
        {
            throw new NotSupportedException();
        }

        public void RemoveObserver(IToolsObserver observer)
        {
            throw new NotSupportedException();
        }

        public void SelectTool(ITool tool)
        {
            throw new NotSupportedException();
        }

        public bool PushTool(ITool tool)
        {
            throw new NotSupportedException();
        }

        public void PopTool()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Wraps each raw definition handle from the native model in a new
        /// NativeComponentDefinition, keeping their order.
        /// </summary>
        public IComponentDefinition[] Definitions()
        {
            return Array.ConvertAll(NativeComponentDefinition.GetComponentDefinitions(_model), x => new NativeComponentDefinition(this, x));
        }

        public IComponentDefinition GetDefinitionOfEntity(IEntity entity)
        {
            throw new NotSupportedException();
        }

        public dvec4? ActiveSectionPlane()
        {
            throw new NotSupportedException();
        }

        public Dictionary<IEntities, IEntity> GetAllSectionPlanes()
        {
            throw new NotSupportedException();
        }

        public void ApplyAllSectionPlanes(Dictionary<IEntities, IEntity> sectionPlanes)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Both overloads always return an empty result.
        /// </summary>
        public Dictionary<IComponentDefinition, dmat4[]> GetSkatteredInstances()
        {
            return [];
        }

        public dmat4[] GetSkatteredInstances(IComponentDefinition definition)
        {
            return [];
        }

        public IComponentDefinition CreateDefinition(string name)
        {
            throw new NotSupportedException();
        }

        public IComponentInstance CreateInstance(IComponentDefinition definition, dmat4 transformation)
        {
            throw new NotSupportedException();
        }

        public void PlaceComponent(IComponentDefinition definition, bool repeat)
        {
            throw new NotSupportedException();
        }

        public bool StartOperation(string name, bool transparent)
        {
            throw new NotSupportedException();
        }

        public bool AbortOperation()
        {
            throw new NotSupportedException();
        }

        public bool CommitOperation()
        {
            throw new NotSupportedException();
        }

        public bool CloseActive()
        {
            throw new NotSupportedException();
        }

        public IEntity[] FindEntityById(params EntityId[] entityIds)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Releases the native model whenever Dispose runs, whatever the value of disposing. The
        /// handle is passed by ref so the native call can update the stored value.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Release(ref _model);
        }

        /// <summary>
        /// Handle of the model's default layer, read once during construction.
        /// </summary>
        public NativeLayer.LayerRef LayerZero { get; }

        #region Extensions and Helpers

        /// <summary>
        /// Turns any non-success code into a DocumentLoadException carrying the path and the code,
        /// so callers never receive a handle from a failed load.
        /// </summary>
        private static ModelRef CreateFromFile(string filePath)
        {
            var result = CreateFromFile(out var model, filePath);
            if (result != SUResult.SU_ERROR_NONE) throw new DocumentLoadException(filePath, result);
            return model;
        }

        /// <summary>
        /// The path is marshalled to native code as UTF-8.
        /// </summary>
        [LibraryImport("SketchUpAPI", EntryPoint = "SUModelCreateFromFile")]
        private static partial SUResult CreateFromFile(out ModelRef model, [MarshalAs(UnmanagedType.LPUTF8Str)] string filePath);

        #endregion
    }
}
