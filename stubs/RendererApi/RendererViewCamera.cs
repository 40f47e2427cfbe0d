// Stand-in for the renderer's camera and sun as the view management moves them (the native renderer
// owns both): it keeps the latest of each, counts the changes it receives, and reports the camera's
// projection the way the renderer does.
using Eltador.Cad.Views;
using Eltador.ViewModels.Renderer;
using Eltador.ViewModels.ViewManagement;
using GlmSharp;

namespace Eltador.RendererApi.StandIn;

public class RendererViewCamera(EltadorCameraProjectionState projectionState) : IRendererViewCamera
{
    /// <summary>
    /// Eye height above the origin, looking along -Z, as the renderer starts, with its 1280 x 800 surface's
    /// aspect ratio; the orientation's columns are the camera's right, viewing direction and up.
    /// </summary>
    public Camera Camera { get; private set; } = new PerspectiveCamera
    {
        Position = new dvec3(0, 1.7, 0),
        Orientation = dquat.FromMat3(new dmat3(dvec3.UnitX, -dvec3.UnitZ, dvec3.UnitY)),
        FieldOfView = new FieldOfView { Angle = Math.PI / 3, Orientation = FieldOfViewOrientation.Horizontal },
        AspectRatio = 1280.0 / 800,
    };

    /// <summary>The sun of the place and time the renderer starts with: noon at the origin.</summary>
    public SunPosition? SunPosition { get; private set; } = new PlaceAndTimeSunPosition { LocalTime = new DateTimeOffset(2026, 6, 21, 12, 0, 0, TimeSpan.Zero) };

    public int CameraChanges { get; private set; }

    public int SunChanges { get; private set; }

    public void SetCamera(Camera camera)
    {
        Camera = camera;
        CameraChanges++;
        projectionState.IsInOrthographicMode = camera is OrthogonalCamera;
    }

    public void SetSunPosition(SunPosition? sunPosition)
    {
        SunPosition = sunPosition;
        SunChanges++;
    }
}
