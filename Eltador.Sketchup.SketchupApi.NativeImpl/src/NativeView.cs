/*
 * Exposes a loaded model's camera as a view. Every other view operation throws
 * NotImplementedException, including drawing, picking, viewport size and observers. The camera is
 * built from the model handle on each access, so every read returns a new camera object.
 */
using GlmSharp;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public class NativeView : IView
{
    /// <summary>
    /// Model whose native handle supplies the camera; the view holds a reference to it but never
    /// disposes it.
    /// </summary>
    private readonly NativeSketchupModel _model;

    public NativeView(NativeSketchupModel model)
    {
        _model = model;
    }

    /// <summary>
    /// Setting the camera throws, so the camera can only be read.
    /// </summary>
    public ICamera Camera
    {
        get => NativeCamera.Create(_model.Model);
        set => throw new NotImplementedException();
    }

    /// <summary>
    /// Both viewport dimensions throw rather than returning a default, so no aspect ratio can be
    /// read from this view.
    /// </summary>
    public int ViewportWidth => throw new NotImplementedException();

    public int ViewportHeight => throw new NotImplementedException();


    public void AddObserver(IViewObserver observer)
    {
        throw new NotImplementedException();
    }

    public void RemoveObserver(IViewObserver observer)
    {
        throw new NotImplementedException();
    }

    public void Invalidate()
    {
        throw new NotImplementedException();
    }

    public void SetToolTip(string toolTip)
    {
        throw new NotImplementedException();
    }

    public void SetDrawingColor(gvec4<byte> color)
    {
        throw new NotImplementedException();
    }

    public void SetLineStipple(LineStipplePattern pattern)
    {
        throw new NotImplementedException();
    }

    public void SetLineWidth(int width)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The drawing calls throw instead of doing nothing, so a caller that tries to draw fails at
    /// once.
    /// </summary>
    public void DrawPoints(dvec3 point, int sizeInPixel, PointStyle style, gvec4<byte> color)
    {
        throw new NotImplementedException();
    }

    public void DrawLine(dvec3 point1, dvec3 point2)
    {
        throw new NotImplementedException();
    }

    public void DrawTriangleFan(params dvec3[] points)
    {
        throw new NotImplementedException();
    }

    public void DrawTriangles(params dvec3[] points)
    {
        throw new NotImplementedException();
    }

    public void DrawPolyline(params dvec3[] points)
    {
        throw new NotImplementedException();
    }

    public void DrawTriangles2D(params dvec2[] points)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Screen projection, picking and inference locking also throw, so this view offers no
    /// screen-space queries.
    /// </summary>
    public dvec2 ScreenCoords(dvec3 point)
    {
        throw new NotImplementedException();
    }

    public global::System.Tuple<dvec3, dvec3> PickRay(int x, int y)
    {
        throw new NotImplementedException();
    }

    public IComponentInstance PickInstance(int x, int y)
    {
        throw new NotImplementedException();
    }

    public void LockInference(IInputPoint? inputPoint = null, IInputPoint? inputPoint2 = null)
    {
        throw new NotImplementedException();
    }

    public void SetColorFromLine(dvec3 point1, dvec3 point2)
    {
        throw new NotImplementedException();
    }
}
