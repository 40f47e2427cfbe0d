/*
 * Turns a host camera into the renderer's camera parameters. A perspective camera gives position,
 * orientation, field of view and the two-point switch. An orthogonal camera gives position,
 * orientation and its ortho window. Any other camera gives parameters with no active fields.
 */
using Eltador.Cad.Views;
using Eltador.RendererApi;

namespace Eltador.ViewModels;

/// <summary>
/// ActiveFields names the fields each branch fills: FieldOfView with the perspective values,
/// OrthoWindow with the orthogonal one. A vertical orientation, the physical-distance one included,
/// gives a vertical FOV type, and any other gives a horizontal one.
/// </summary>
public static class CameraExtensions
{
    /// <summary>The host camera as the renderer takes it.</summary>
    public static CameraParams ToCameraParams(this Camera camera) => camera switch
    {
        PerspectiveCamera perspective => new CameraParams
        {
            ActiveFields = EltadorAPI.CameraFlags.Position | EltadorAPI.CameraFlags.Orientation | EltadorAPI.CameraFlags.Projection | EltadorAPI.CameraFlags.FieldOfView,
            Position = perspective.Position,
            Orientation = perspective.Orientation,
            ProjectionType = EltadorAPI.ProjectionType.Perspective,
            TwoPoint = perspective.IsTwoPointPerspective,
            FieldOfView = perspective.FieldOfView.Angle,
            FovType = perspective.FieldOfView.Orientation is FieldOfViewOrientation.Vertical or FieldOfViewOrientation.VerticalFovIsPhysicalDistance
                ? EltadorAPI.FovType.Vertical
                : EltadorAPI.FovType.Horizontal,
        },
        OrthogonalCamera orthogonal => new CameraParams
        {
            ActiveFields = EltadorAPI.CameraFlags.Position | EltadorAPI.CameraFlags.Orientation | EltadorAPI.CameraFlags.Projection | EltadorAPI.CameraFlags.OrthoWindow,
            Position = orthogonal.Position,
            Orientation = orthogonal.Orientation,
            ProjectionType = EltadorAPI.ProjectionType.ParallelProjection,
            OrthoWindow = orthogonal.OrthoWindow,
        },
        _ => new CameraParams { ActiveFields = EltadorAPI.CameraFlags.None },
    };
}
