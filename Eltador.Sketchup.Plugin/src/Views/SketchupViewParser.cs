/*
 * Converts a scene camera into the renderer's camera type. The eye position and orientation are
 * moved into the renderer's world space through the geometry parser's world transform and
 * rotation. Orthographic cameras get a view window sized from their height and the viewport aspect
 * ratio. Perspective cameras get a field of view in radians.
 */
using Eltador.Cad.Views;
using Eltador.Sketchup.Plugin.RenderingSync;
using Eltador.Sketchup.Plugin.RenderingSync.Geometry;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.UnitConversion;
using GlmSharp;

namespace Eltador.Sketchup.Plugin.Views;

/// <inheritdoc/>
public class SketchupViewParser : ISketchupViewParser
{
    /// <inheritdoc/>
    public Camera ParseCamera(ICamera camera, IView view)
    {
        // w is 1.0 so the translation part of the world transformation applies to the eye point.
        var eye = SketchupGeometryParser.WorldTransformation * new dvec4(camera.Eye, 1.0);

        var direction = camera.Direction;
        var up = camera.Up;
        // The right, direction and up vectors form the rotation matrix, and the world rotation is
        // then applied to the resulting quaternion.
        var right = dvec3.Cross(direction, up);
        var orientation = Calculator.RotateQuat(dquat.FromMat3(new(right, direction, up)), SketchupGeometryParser.WorldRotation);

        if (!camera.IsPerspective)
        {
            return new OrthogonalCamera
            {
                Position = eye.xyz,
                Orientation = orientation,
                OrthoWindow = CalculateOrthoWindow(camera, view),
            };
        }

        return new PerspectiveCamera
        {
            Position = eye.xyz,
            Orientation = orientation,
            IsTwoPointPerspective = camera.IsTwoPoint,
            FieldOfView = GetFieldOfViewNew(camera),
        };
    }

    private static vec4 CalculateOrthoWindow(ICamera camera, IView view)
    {
        // The height is converted from inches to meters and halved. Example: 100 inches becomes
        // 2.54 m, giving a half height of 1.27.
        var height = (float)LengthUnitConverter.InchToMeter(camera.OrthographicHeight) / 2;
        // The half width follows the viewport aspect ratio. Example: a 1920 by 1080 viewport gives
        // 1.778 × 1.27 ≈ 2.258, so the window is (-2.258, 2.258, -1.27, 1.27).
        var width = (float)view.ViewportWidth / view.ViewportHeight * height;
        return new(-width, width, -height, height);
    }

    private static FieldOfView GetFieldOfViewNew(ICamera camera)
    {
        var orientation = camera.FovIsHeight
            ? FieldOfViewOrientation.HorizontalFovIsPhysicalDistance
            : FieldOfViewOrientation.VerticalFovIsPhysicalDistance;

        // Fov is converted from degrees to radians, so 45 becomes about 0.785.
        return new FieldOfView
        {
            Orientation = orientation,
            Angle = Calculator.DegreeToRadian(camera.Fov),
        };
    }
}
