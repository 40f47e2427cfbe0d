/*
 * Exposes one saved view of the model as a read-only page. Its native scene handle is converted
 * once into an entity handle for the base class, and every supported getter queries the scene
 * afresh through the scene handle, so values reflect the model at the time of the read. Camera and
 * shadow settings come back as new wrapper objects on each access, built from the same handle.
 * Setters, style, axes, rendering options and applying the view throw NotSupportedException, and
 * the hidden-item lists are always empty.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using Eltador.Sketchup.SketchupApi.Geom;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativePage(NativeSketchupModel model, NativePage.SceneRef handle, IEntity? parent)
    : NativeEntity(model, ToEntity(handle), parent), IPage
{
    /// <summary>
    /// Kept alongside the base entity because the scene-specific native calls take the scene
    /// reference, not the entity one.
    /// </summary>
    private readonly SceneRef _handle = handle;

    public string Name
    {
        get
        {
            // Starts null and is filled by the string marshaller through the ref parameter.
            string? name = null;
            GetName(_handle, ref name);
            return name!; // Safe assuming the error handler is robust
        }
        set => throw new NotSupportedException(); /* CANTDO */
    }

    public bool UseAxes
    {
        get => throw new NotSupportedException(); /* CANTDO */
        set => throw new NotSupportedException(); /* CANTDO */
    }

    public bool UseCamera
    {
        get
        {
            GetUseCamera(_handle, out var useCamera);
            return useCamera;
        }
        set => throw new NotSupportedException(); /* CANTDO */
    }

    public ICamera Camera
    {
        get
        {
            GetCamera(_handle, out var camera);
            // A new wrapper is made on every read, so two reads give distinct objects over the
            // same native camera.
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
        set => throw new NotSupportedException(); /* CANTDO */
    }

    public bool UseHiddenObjects
    {
        get
        {
            GetUseHiddenObjects(_handle, out var useHidden);
            return useHidden;
        }
        set => throw new NotSupportedException(); /* CANTDO */
    }

    public IEntity[] HiddenEntities =>
        Array.Empty<IEntity>(); // CANTDO and for some reason we don't expect it to throw if we just say 'return emptyArray;'

    public bool UseHiddenLayers
    {
        get
        {
            GetUseHiddenLayers(_handle, out var useHiddenLayers);
            return useHiddenLayers;
        }
        set => throw new NotSupportedException(); /* CANTDO */
    }

    /// <summary>
    /// As with hidden entities, the result is empty rather than an exception, and Array.Empty hands
    /// back the same cached array on every call.
    /// </summary>
    public ILayer[] HiddenLayers => Array.Empty<ILayer>(); // CANTDO

    public ILayerFolder[] HiddenLayerFolders => Array.Empty<ILayerFolder>(); // CANTDO

    public bool UseRenderingOptions
    {
        get => throw new NotSupportedException(); /* CANTDO */
        set => throw new NotSupportedException(); /* CANTDO */
    }

    public IRenderingOptions RenderingOptions => throw new NotSupportedException(); /* CANTDO */

    public bool UseShadowInfo
    {
        get
        {
            GetUseShadowInfo(_handle, out var useShadowInfo);
            return useShadowInfo;
        }
        set => throw new NotSupportedException(); /* CANTDO */
    }

    public IShadowInfo ShadowInfo
    {
        // Passes the scene handle with the owning model and this page as parent, so the shadow
        // wrapper reads the settings stored on this scene; a fresh object is built on each read.
        get =>
            NativeShadowInfo.Create(_handle, NativeModel, this);
    }

    public bool UseSectionPlanes
    {
        get
        {
            GetUseSectionPlanes(_handle, out var useSectionPlanes);
            return useSectionPlanes;
        }
        set => throw new NotSupportedException(); /* CANTDO */
    }

    public bool UseStyle
    {
        get => throw new NotSupportedException(); /* CANTDO */
        set => throw new NotSupportedException(); /* CANTDO */
    }

    /// <summary>
    /// Held only in managed memory: it is neither read from nor written to the scene.
    /// </summary>
    public double TransitionTime { get; set; }

    public void Apply()
    {
        throw new NotSupportedException(); /* CANTDO */
    }

    /// <summary>
    /// Public because the pages collection allocates arrays of it to receive scene handles from the
    /// model.
    /// </summary>
    public readonly struct SceneRef
    {
        public IntPtr Handle { get; init; }
    }

    #region ImportedMethods

    [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneToEntity")]
    private static partial EntityRef ToEntity(SceneRef scene);

    /// <summary>
    /// The native flag is one byte, so each bool out-parameter here is marshalled as I1.
    /// </summary>
    [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetUseCamera")]
    private static partial SUResult GetUseCamera(SceneRef scene, [MarshalAs(UnmanagedType.I1)] out bool useCamera);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetCamera")]
    private static partial SUResult GetCamera(SceneRef scene, out NativeCamera.CameraRef camera);

    /// <summary>
    /// The string crosses the boundary through StringRefMarshaller, which the Name getter relies on
    /// to set the ref argument.
    /// </summary>
    [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetName")]
    private static partial SUResult GetName(SceneRef scene,
        [MarshalUsing(typeof(StringRefMarshaller))] ref string name);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetUseShadowInfo")]
    private static partial SUResult GetUseShadowInfo(SceneRef scene,
        [MarshalAs(UnmanagedType.I1)] out bool useShadowInfo);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetUseHiddenLayers")]
    private static partial SUResult GetUseHiddenLayers(SceneRef scene,
        [MarshalAs(UnmanagedType.I1)] out bool useHiddenLayers);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetUseHiddenGeometry")]
    private static partial SUResult GetUseHiddenGeometry(SceneRef scene,
        [MarshalAs(UnmanagedType.I1)] out bool useHidden);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetUseHiddenObjects")]
    private static partial SUResult GetUseHiddenObjects(SceneRef scene,
        [MarshalAs(UnmanagedType.I1)] out bool useHidden);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUSceneGetUseSectionPlanes")]
    private static partial SUResult GetUseSectionPlanes(SceneRef scene,
        [MarshalAs(UnmanagedType.I1)] out bool useSectionPlanes);
    #endregion
}
