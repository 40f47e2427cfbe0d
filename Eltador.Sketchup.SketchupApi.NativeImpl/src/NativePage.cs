/*
 * Exposes one saved scene of the model as a read-only page. Each getter runs a native query on the
 * stored scene handle when it is read, so values reflect the model at that moment and nothing is
 * cached. Setters and the style, axes and rendering-option members throw NotSupportedException,
 * and the hidden entity, layer and folder lists come back empty. The base entity is built from the
 * same scene through its generic entity handle, so shared entity behaviour works on this scene.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl
{
    public partial class NativePage : NativeEntity, IPage
    {
        /// <summary>
        /// Scene handle that every native query below receives; fixed at construction.
        /// </summary>
        private readonly SceneRef _handle;

        // AOT

        [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetUseCamera")]
        private static partial SUResult GetUseCamera(SceneRef scene, [MarshalAs(UnmanagedType.I1)] out bool useCamera);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetCamera")]
        private static partial SUResult GetCamera(SceneRef scene, out NativeCamera.CameraRef camera);

        /// <summary>
        /// The marshaller turns the native string reference into a managed string through the ref
        /// parameter.
        /// </summary>
        [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetName")]
        private static partial SUResult GetName(SceneRef scene, [MarshalUsing(typeof(StringRefMarshaller))] ref string name);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetUseShadowInfo")]
        private static partial SUResult GetUseShadowInfo(SceneRef scene, [MarshalAs(UnmanagedType.I1)] out bool useShadowInfo);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetUseHiddenLayers")]
        private static partial SUResult GetUseHiddenLayers(SceneRef scene, [MarshalAs(UnmanagedType.I1)] out bool useHiddenLayers);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetUseHiddenGeometry")]
        private static partial SUResult GetUseHiddenGeometry(SceneRef scene, [MarshalAs(UnmanagedType.I1)] out bool useHidden);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetUseHiddenObjects")]
        private static partial SUResult GetUseHiddenObjects(SceneRef scene, [MarshalAs(UnmanagedType.I1)] out bool useHidden);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetUseSectionPlanes")]
        private static partial SUResult GetUseSectionPlanes(SceneRef scene, [MarshalAs(UnmanagedType.I1)] out bool useSectionPlanes);

        [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneToEntity")]
        private static partial EntityRef ToEntity(SceneRef scene);

        /// <summary>
        /// ToEntity runs before the base constructor, converting the scene handle into the entity
        /// handle the base class works with.
        /// </summary>
        public NativePage(NativeSketchupModel model, SceneRef handle, IEntity parent) : base(model, ToEntity(handle),
            parent)
        {
            _handle = handle;
        }

        public string Name
        {
            get
            {
                // Starts null; GetName writes the managed string back through the ref.
                string name = null;
                GetName(_handle, ref name);
                return name;
            }
            set => throw new NotSupportedException();
        }

        public bool UseAxes
        {
            get => throw new NotSupportedException();

            set => throw new NotSupportedException();
        }

        public bool UseCamera
        {
            get
            {
                GetUseCamera(_handle, out var useCamera);
                return useCamera;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public ICamera Camera
        {
            get
            {
                // Each read wraps the scene's camera handle in a new NativeCamera, so two reads
                // give distinct objects over one handle.
                GetCamera(_handle, out var camera);
                return new NativeCamera(camera);
            }
        }

        public bool UseHiddenGeometry
        {
            get
            {
                GetUseHiddenGeometry(_handle, out var useHidden);
                return useHidden;
            }
            set => throw new NotSupportedException();
        }

        public bool UseHiddenObjects
        {
            get
            {
                GetUseHiddenObjects(_handle, out var useHidden);
                return useHidden;
            }
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Always empty, whatever UseHiddenGeometry or UseHiddenObjects report.
        /// </summary>
        public IEntity[] GetHiddenEntities()
        {
            return Array.Empty<IEntity>();
        }

        public bool UseHiddenLayers
        {
            get
            {
                GetUseHiddenLayers(_handle, out var useHiddenLayers);
                return useHiddenLayers;
            }
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Always empty, even though UseHiddenLayers still queries the scene's flag.
        /// </summary>
        public ILayer[] GetHiddenLayers()
        {
            return Array.Empty<ILayer>();
        }

        public ILayerFolder[] GetHiddenLayerFolders()
        {
            return Array.Empty<ILayerFolder>();
        }

        public bool UseRenderingOptions
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public IRenderingOptions RenderingOptions
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public bool UseShadowInfo
        {
            get
            {
                GetUseShadowInfo(_handle, out var useShadowInfo);
                return useShadowInfo;
            }
            set => throw new NotSupportedException();
        }

        public IShadowInfo ShadowInfo
        {
            get
            {
                // Built afresh on each read from the scene handle, with the model and this page
                // passed along.
                return NativeShadowInfo.Create(_handle, NativeModel, this);
            }
        }

        public bool UseSectionPlanes
        {
            get
            {
                GetUseSectionPlanes(_handle, out var useSectionPlanes);
                return useSectionPlanes;
            }
            set => throw new NotSupportedException();
        }

        public bool UseStyle
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Plain managed property: it keeps whatever was last assigned, starting at 0, and is
        /// neither read from nor written to the scene.
        /// </summary>
        public double TransitionTime { get; set; }

        public void Apply()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Public so that NativePages can receive an array of these from the model's scene list.
        /// </summary>
        public readonly record struct SceneRef(nint Handle);
    }
}
