/*
 * Implements IView on top of a Ruby view object by calling its Ruby methods by name through
 * rb_funcallv. Arguments are converted on the way in through Point3D, Color and plain values, and
 * results are converted back into GlmSharp vectors, Camera wrappers or entities. The drawing
 * methods pass an OpenGL primitive mode and an array of points to draw or draw2d, so the mode
 * decides how consecutive points are joined.
 */
using Eltador.Ruby;
using Eltador.Sketchup.SketchupApi.RubyImpl.Geom;
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;
using System;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Sketchup;

internal class View : RubyInstance, IView
{
    /// <summary>
    /// Standard OpenGL primitive mode numbers, passed as the first argument of draw and draw2d.
    /// </summary>
    private enum OpenGlConstants
    {
        GL_TRIANGLE_STRIP = 0x0006,
        GL_TRIANGLES = 0x0004,
        GL_LINE_STRIP = 0x0003
    }

    public View(RubyValue value) : base(value)
    {

    }

    public ICamera Camera
    {
        // Each read makes a new Camera wrapper around the Ruby camera returned at that moment.
        get { return new Camera(RubyApi.rb_funcallv(Value, new RubyId("camera"))); }
        // The assigned camera must implement IRubyInstance; any other ICamera throws
        // InvalidCastException here.
        set { RubyApi.rb_funcallv(Value, new RubyId("camera="), ((IRubyInstance)value).Value); }
    }

    public void AddObserver(IViewObserver observer)
    {
        // ViewObserver.GetRubyValue supplies the Ruby object registered for the managed observer;
        // RemoveObserver relies on the same lookup.
        RubyApi.rb_funcallv(Value, new RubyId("add_observer"), ViewObserver.GetRubyValue(observer));
    }

    public void RemoveObserver(IViewObserver observer)
    {
        RubyApi.rb_funcallv(Value, new RubyId("remove_observer"), ViewObserver.GetRubyValue(observer));
    }

    public void Invalidate()
    {
        RubyApi.rb_funcallv(Value, new RubyId("invalidate"));
    }

    public void SetToolTip(string toolTip)
    {
        RubyApi.rb_funcallv(Value, new RubyId("tooltip="), toolTip);
    }

    public void SetDrawingColor(gvec4<byte> color)
    {
        RubyApi.rb_funcallv(Value, new RubyId("drawing_color="), Color.ToRuby(color));
    }

    /// <summary>
    /// Maps each pattern to the stipple string the Ruby view accepts; Solid is the empty string,
    /// and an undefined enum value throws ArgumentException.
    /// </summary>
    static string GetPattern(LineStipplePattern pattern)
    {
        switch (pattern)
        {
            case LineStipplePattern.Dot:
                return ".";
            case LineStipplePattern.Longdash:
                return "_";
            case LineStipplePattern.Shortdash:
                return "-";
            case LineStipplePattern.Dashdot:
                return "-.-";
            case LineStipplePattern.Solid:
                return "";
            default:
                throw new ArgumentException();
        }
    }

    public void SetLineStipple(LineStipplePattern pattern)
    {
        RubyApi.rb_funcallv(Value, new RubyId("line_stipple="), GetPattern(pattern));
    }

    public void SetLineWidth(int width)
    {
        RubyApi.rb_funcallv(Value, new RubyId("line_width="), width);
    }

    public void DrawPoints(dvec3 point, int sizeInPixel, PointStyle style, gvec4<byte> color)
    {
        RubyApi.rb_funcallv(Value, new RubyId("draw_points"), Point3D.ToRuby(point), sizeInPixel, (int)style,
                            Color.ToRuby(color));
    }

    public void DrawLine(dvec3 point1, dvec3 point2)
    {
        RubyApi.rb_funcallv(Value, new RubyId("draw_lines"), Point3D.ToRuby(point1), Point3D.ToRuby(point2));
    }

    public void DrawTriangleFan(dvec3[] points)
    {
        var rubyPoints = RubyValue.CreateArray(points, Point3D.ToRuby);
        RubyApi.rb_funcallv(Value, new RubyId("draw"), (int)OpenGlConstants.GL_TRIANGLE_STRIP, rubyPoints);
    }

    public void DrawTriangles(dvec3[] points)
    {
        // Each triangle takes three consecutive points, so 6 points draw two triangles, while 7
        // throw before anything is sent to Ruby.
        if (points.Length % 3 != 0)
        {
            throw new ArgumentException("3n points required", nameof(points));
        }
        var rubyPoints = RubyValue.CreateArray(points, Point3D.ToRuby);
        RubyApi.rb_funcallv(Value, new RubyId("draw"), (int)OpenGlConstants.GL_TRIANGLES, rubyPoints);
    }

    public void DrawPolyline(params dvec3[] points)
    {
        var rubyPoints = RubyValue.CreateArray(points, Point3D.ToRuby);
        RubyApi.rb_funcallv(Value, new RubyId("draw"), (int)OpenGlConstants.GL_LINE_STRIP, rubyPoints);
    }

    public void DrawTriangles2D(params dvec2[] points)
    {
        // Each 2D point becomes a Point3d with z set to 0, because draw2d takes point objects in
        // screen coordinates.
        var rubyPoints = RubyValue.CreateArray(points, x => Point3D.ToRuby(new dvec3(x.xy)));
        RubyApi.rb_funcallv(Value, new RubyId("draw2d"), (int)OpenGlConstants.GL_TRIANGLES, rubyPoints);
    }

    public dvec2 ScreenCoords(dvec3 point)
    {
        // screen_coords returns a point whose x and y are pixel positions; its z is discarded.
        return Point3D.ToDvec(RubyApi.rb_funcallv(Value, new RubyId("screen_coords"), Point3D.ToRuby(point))).xy;
    }

    public Tuple<dvec3, dvec3> PickRay(int x, int y)
    {
        // pickray returns a two-element array, and both elements are read through to_a in the same
        // way.
        var rav = (RubyValue[])RubyApi.rb_funcallv(Value, new RubyId("pickray"), x, y);
        return new Tuple<dvec3, dvec3>(Point3D.ToDvec(rav[0]), Point3D.ToDvec(rav[1]));
    }

    public IComponentInstance? PickInstance(int x, int y)
    {
        // The pick helper has to run do_pick at the pixel before best_picked reports anything.
        var helper = RubyApi.rb_funcallv(Value, new RubyId("pick_helper"));
        RubyApi.rb_funcallv(helper, new RubyId("do_pick"), x, y);
        var picked = Entity.Create<IEntity>(RubyApi.rb_funcallv(helper, new RubyId("best_picked")));
        // The result is null when nothing is picked or when the best pick is any entity other than
        // a component instance.
        return picked as IComponentInstance;
    }

    public void LockInference(IInputPoint? inputPoint = null, IInputPoint? inputPoint2 = null)
    {
        // The number of points passed selects the lock_inference overload; with no arguments the
        // Ruby call is made bare, and inputPoint2 is ignored when inputPoint is null.
        if (inputPoint == null)
        {
            RubyApi.rb_funcallv(Value, new RubyId("lock_inference"));
        }
        else if (inputPoint2 == null)
        {
            RubyApi.rb_funcallv(Value, new RubyId("lock_inference"), ((IRubyInstance)inputPoint).Value);
        }
        else
        {
            RubyApi.rb_funcallv(Value, new RubyId("lock_inference"), ((IRubyInstance)inputPoint).Value, ((IRubyInstance)inputPoint2).Value);
        }
    }

    public void SetColorFromLine(dvec3 point1, dvec3 point2)
    {
        RubyApi.rb_funcallv(Value, new RubyId("set_color_from_line"), Point3D.ToRuby(point1), Point3D.ToRuby(point2));
    }

    /// <summary>
    /// Viewport size in pixels, re-queried from Ruby on every read.
    /// </summary>
    public int ViewportWidth => (int)RubyApi.rb_funcallv(Value, new RubyId("vpwidth"));

    public int ViewportHeight => (int)RubyApi.rb_funcallv(Value, new RubyId("vpheight"));
}
