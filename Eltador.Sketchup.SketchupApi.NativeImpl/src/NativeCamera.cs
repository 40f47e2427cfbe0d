/*
 * Takes a snapshot of a model's camera when the object is built: eye, view direction, up vector,
 * projection kind, field of view and aspect ratio. Create first fetches the camera handle from the
 * model, then the constructor reads every value once. Later changes to the native camera are not
 * reflected. Changing the orientation through Set always throws.
 */
using System.Runtime.InteropServices;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativeCamera : Eltador.Sketchup.SketchupApi.Sketchup.ICamera
{
    public NativeCamera(CameraRef camera)
    {
        GetOrientation(camera, out var position, out var target, out var upVector);
        Eye = position;
        GetDirection(camera, out var direction);
        Direction = direction;
        Up = upVector;
        GetPerspective(camera, out var isPerspective);
        IsPerspective = isPerspective;
        // The field of view and whether it measures height are only read for perspective cameras.
        // For an orthographic camera they keep their defaults, 0 and false.
        if (IsPerspective)
        {
            GetPerspectiveFrustumFov(camera, out var fov);
            Fov = fov;
            GetFovIsHeight(camera, out var isFovHeight);
            FovIsHeight = isFovHeight;
        }
        GetAspectRatio(camera, out var aspectRatio);
        AspectRatio = aspectRatio;
    }

    public double AspectRatio { get; }

    public double Fov { get; set; }

    public bool FovIsHeight { get; }

    public dvec3 Eye { get; }

    public dvec3 Direction { get;  }

    public dvec3 Up { get; }

    public bool IsPerspective { get; set; }

    /// <summary>
    /// This wrapper always reports a camera that is not two-point.
    /// </summary>
    public bool IsTwoPoint => false;

    public double OrthographicHeight { get; set; }

    public void Set(dvec3 eye, dvec3 direction, dvec3 up)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// This is an opaque native camera pointer, passed by value to the camera functions.
    /// </summary>
    public readonly struct CameraRef
    {
        public IntPtr Handle { get; init; }
    }

    /// <summary>
    /// Each dvec3 receives the three doubles that the native point or vector holds, in x, y, z
    /// order.
    /// </summary>
    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUCameraGetOrientation")]
    private static partial SUResult GetOrientation(CameraRef camera, out dvec3 position,
        out dvec3 target, out dvec3 upVector);

    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUCameraGetPerspectiveFrustumFOV")]
    private static partial SUResult GetPerspectiveFrustumFov(CameraRef camera, out double fov);

    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUCameraGetAspectRatio")]
    private static partial SUResult GetAspectRatio(CameraRef camera, out double aspectRatio);

    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUCameraGetPerspective")]
    private static partial SUResult GetPerspective(CameraRef camera,
        [MarshalAs(UnmanagedType.I1)] out bool perspective);

    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUModelGetCamera")]
    private static partial SUResult ModelGetCamera(NativeSketchupModel.ModelRef model, out CameraRef camera);

    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUCameraGetFOVIsHeight")]
    private static partial SUResult GetFovIsHeight(CameraRef camera,
        [MarshalAs(UnmanagedType.I1)] out bool isFovHeight);

    [LibraryImport(NativeApi.SketchUpLibraryName, EntryPoint = "SUCameraGetDirection")]
    private static partial SUResult GetDirection(CameraRef camera, out dvec3 direction);

    public static NativeCamera Create(NativeSketchupModel.ModelRef model)
    {
        ModelGetCamera(model, out var camera);
        return new NativeCamera(camera);
    }
}
