/*
 * Writes renderer views back into SketchUp as scene pages. CreateNativeView adds a page in one
 * named undo step: it sets the camera projection, camera orientation and sun time, turns shadows
 * off, and then selects the page in a separate transparent operation. ModifyNativeView edits a
 * page in its own undo step and applies only the arguments that are non-null. Each property goes
 * through ModifySafely, so a failing property is logged and reported as Error while the others are
 * still applied. The helpers convert metres and radians into inches and degrees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eltador.Cad.Views;
using Eltador.Localization;
using Eltador.Sketchup.Plugin.RenderingSync.Geometry;
using Eltador.Sketchup.SketchupApi.Sketchup;
using Eltador.UnitConversion;

namespace Eltador.Sketchup.Plugin.Views;

public class NativeViewEditor
{
    private readonly ISketchupFactory _sketchupFactory;
    private readonly ILogger _logger;

    public NativeViewEditor(ISketchupFactory sketchupFactory, ILogger logger)
    {
        _sketchupFactory = sketchupFactory;
        _logger = logger;
    }

    public void CreateNativeView(IModel model, string name, Camera camera, SunPosition sunPosition)
    {
        // Only a perspective camera needs an aspect ratio, used to convert its field of view; this
        // check lets ModifyCameraProjection dereference it with !.
        if (camera is PerspectiveCamera perspectiveCamera &&
            perspectiveCamera.AspectRatio == null)
        {
            throw new ArgumentException("Camera needs defined aspect ratio", nameof(camera));
        }

        // Here no helper is wrapped in ModifySafely and their results are ignored. A null camera
        // or sun position, or an unknown subtype, throws ArgumentOutOfRangeException, and an
        // ExplicitSunPosition silently leaves the sun time as it was.
        IPage page = model.RunOperation(SketchUp.Views_CreateUndoStep_Name, () =>
        {
            // The active view's camera is reset to a factory camera before the page is added;
            // projection and orientation are then written to the page's own camera.
            model.ActiveView.Camera = _sketchupFactory.CreateCamera();
            IPage createdPage = model.Pages.AddPage(name);
            
            ModifyCameraProjection(createdPage, camera);
            ModifyCameraOrientation(createdPage, camera);
            ModifySunPosition(createdPage, sunPosition);
            
            createdPage.ShadowInfo.DisplayShadows = false;

            return createdPage;
        });

        model.RunTransparentOperation(() =>
        {
            model.Pages.SelectPageWithoutAnimation(page);
        });
    }

    public (ViewProperty, ViewPropertySetResult)[] ModifyNativeView(IPage page, string name, Camera camera,
        SunPosition sunPosition)
    {
        return page.Model.RunOperation(SketchUp.Views_ModifyUndoStep_Name, () =>
        {
            var result = new List<(ViewProperty, ViewPropertySetResult)>();
            // A null argument leaves that property alone and adds no entry, so the result holds
            // zero to four entries.
            if (name != null)
            {
                ViewPropertySetResult setResult = ModifySafely(() => ModifyName(page, name));
                result.Add((ViewProperty.Name, setResult));
            }

            if (camera is not null)
            {
                // A camera yields two entries, projection then orientation, and each can fail on
                // its own. On this path a perspective camera without an aspect ratio is not
                // validated, so it ends up as Error.
                ViewPropertySetResult cameraProjectionSetResult = ModifySafely(() => ModifyCameraProjection(page, camera));
                result.Add((ViewProperty.CameraProjection, cameraProjectionSetResult));

                ViewPropertySetResult cameraOrientationSetResult =
                    ModifySafely(() => ModifyCameraOrientation(page, camera));
                result.Add((ViewProperty.CameraOrientation, cameraOrientationSetResult));
            }

            if (sunPosition is not null)
            {
                ViewPropertySetResult setResult = ModifySafely(() => ModifySunPosition(page, sunPosition));
                result.Add((ViewProperty.SunPosition, setResult));
            }

            return result.ToArray();
        });
    }

    private ViewPropertySetResult ModifySafely(Func<ViewPropertySetResult> modifyAction)
    {
        try
        {
            return modifyAction.Invoke();
        }
        catch (Exception e)
        {
            _logger.LogException(e);
            return ViewPropertySetResult.Error;
        }
    }

    private ViewPropertySetResult ModifyName(IPage page, string name)
    {
        // The name comparison is exact and case-sensitive, and the page itself is excluded, so
        // renaming a page to its current name succeeds.
        if (page.Model.Pages.ToArray().Any(x => x != page && x.Name == name))
        {
            _logger.LogError("The given new name is already used by another view.");
            return ViewPropertySetResult.Error;
        }

        page.Name = name;
        return ViewPropertySetResult.Success;
    }

   private ViewPropertySetResult ModifyCameraProjection(IPage page, Camera camera)
   {
       ICamera pageCamera = page.Camera;
       // The page camera measures its angle along the height when FovIsHeight is true and along
       // the width otherwise. The incoming angle is converted to that axis using the aspect ratio,
       // so in the else branch the variable named vertical holds a horizontal angle.
       void ApplyFieldOfView(FieldOfView fov, double aspectRatio)
       {
           double angleInRadiantVertical;
           if (pageCamera.FovIsHeight)
           {
               angleInRadiantVertical = fov.Orientation == FieldOfViewOrientation.Vertical
                   ? fov.Angle
                   : Calculator.FovHorizontalToVertical(fov.Angle, aspectRatio);
           }
           else
           {
               angleInRadiantVertical = fov.Orientation == FieldOfViewOrientation.Horizontal
                   ? fov.Angle
                   : Calculator.FovVerticalToHorizontal(fov.Angle, aspectRatio);
           }

           // Incoming angles are in radians and the page camera takes degrees, so a vertical pi/3
           // on a height-based camera becomes 60.
           double angleInDegreeVertical = Calculator.RadianToDegree(angleInRadiantVertical);
           pageCamera.Fov = angleInDegreeVertical;
       }

       switch (camera)
       {
           case PerspectiveCamera perspectiveCamera:

               pageCamera.IsPerspective = true;
               ApplyFieldOfView(perspectiveCamera.FieldOfView, perspectiveCamera.AspectRatio!.Value);
               break;

           case OrthogonalCamera orthogonalCamera:
               pageCamera.IsPerspective = false;
               // The window height is in metres and is converted to inches; a window with z = -2
               // and w = 3 gives 5 m.
               var orthoProperties = orthogonalCamera.OrthoWindow;
               // While the field is called orthographic height, it's actually the height of the OrthoWindow, so the width irrelevant here
               pageCamera.OrthographicHeight = LengthUnitConverter.MeterToInch(orthoProperties.w - orthoProperties.z);
               break;

           default:
               throw new ArgumentOutOfRangeException(nameof(camera), camera, null);
       }

       return ViewPropertySetResult.Success;
   }
   
   private ViewPropertySetResult ModifyCameraOrientation(IPage page, Camera camera)
   {
       ICamera pageCamera = page.Camera;
       void ApplyOrientation(GlmSharp.dvec3 position, GlmSharp.dquat orientation)
       {
           // Setting w to 1 makes the inverse world transformation apply its translation to the
           // position, not just its rotation.
           var pos4 =  new GlmSharp.dvec4(position, 1);
           var eye = SketchupGeometryParser.WorldTransformationInverse * pos4;
           // The orientation is rotated by the transpose of WorldRotation. Column 1 of the
           // resulting matrix is passed as the viewing axis and column 2 as up.
           var orientationTransformed =
               Calculator.RotateQuat(orientation, SketchupGeometryParser.WorldRotation.Transposed);
           var rotationTotalTransformed = orientationTransformed.ToMat3;
           var zAxisTransformed = rotationTotalTransformed.Column1;
           var upTransformed = rotationTotalTransformed.Column2;

           pageCamera.Set(eye.xyz, zAxisTransformed,upTransformed);
       }

       switch (camera)
       {
           case PerspectiveCamera perspectiveCamera:
               ApplyOrientation(perspectiveCamera.Position, perspectiveCamera.Orientation);
               break;

           case OrthogonalCamera orthogonalCamera:
               ApplyOrientation(orthogonalCamera.Position, orthogonalCamera.Orientation);
               break;

           default:
               throw new ArgumentOutOfRangeException(nameof(camera), camera, null);
       }

       return ViewPropertySetResult.Success;
   }

    private static ViewPropertySetResult ModifySunPosition(IPage page, SunPosition sunPosition)
    {
        switch (sunPosition)
        {
            case PlaceAndTimeSunPosition placeAndTimeSunPosition:
                DateTime sunTime = placeAndTimeSunPosition.LocalTime.DateTime;
                // This moves the clock time from its own offset into the page's time zone: 12:00
                // at +02:00 with a TimeZoneOffset of 1 becomes 12:00 + (1 h - 2 h) = 11:00.
                TimeSpan timeToAdd = TimeSpan.FromHours(page.ShadowInfo.TimeZoneOffset) - placeAndTimeSunPosition.LocalTime.Offset;
                page.ShadowInfo.ShadowTime = sunTime + timeToAdd;
                return ViewPropertySetResult.Success;

            case ExplicitSunPosition:
                // Do nothing: SketchUp does not provide this option, it would be very convoluted to convert the explicit sun position to time and place
                return ViewPropertySetResult.NotSupported;

            // A null sun position also lands here, because it matches no type pattern.
            default:
                throw new ArgumentOutOfRangeException(nameof(sunPosition), sunPosition, null);
        }
    }
}
