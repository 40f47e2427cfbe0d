/*
 * The host application, its helper objects and its interactive parts (views, tools, input points,
 * menus).
 */
using GlmSharp;
using Eltador.Sketchup.SketchupApi.UI;

namespace Eltador.Sketchup.SketchupApi.Sketchup;

/// <summary>
/// The host application as plug-in code sees it: the active model, version numbers, observer and
/// timer registration, status bar and value-box text, length formatting and opening files.
/// </summary>
public interface ISketchup
{
    /// <summary>
    /// Nullable, so callers must handle the case where no model is active.
    /// </summary>
    IModel? ActiveModel { get; }
    string Version { get; }
    long VersionNumber { get; }
    long CalenderVersionNumber { get; }
    void AddObserver(IAppObserver observer);
    /// <summary>
    /// Only frame-change observers get an id back. The int returned here is what
    /// RemoveObserver(int) takes. App and common observers have no removal in this interface.
    /// </summary>
    int AddObserver(IFrameChangeObserver observer);
    void RemoveObserver(int frameChangeObserverId);
    void AddObserver(ICommonObserver observer);
    void RegisterTimer(Action action, TimeSpan interval);
    void SetStatusText(string statusText);
    void SetVcbText(string label, string value);
    string FormatLength(double length);
    bool OpenFile(string filename);
    void RefreshToolbars();
}

/// <summary>
/// Creates the host objects that plug-in code constructs itself rather than receives from the host.
/// </summary>
public interface ISketchupFactory
{
    IInputPoint CreateInputPoint();
    ICamera CreateCamera();
}

public interface IMenu
{
    void AddItem(ICommand command);
    void AddSeparator();
    IMenu AddSubmenu(string title);
}

/// <summary>
/// Eye, Direction and Up are read-only. They can only change together, through Set, which takes all
/// three vectors at once.
/// </summary>
public interface ICamera
{
    double AspectRatio { get; }
    bool IsPerspective { get; set; }
    bool IsTwoPoint { get; }
    /// <summary>
    /// OrthographicHeight and Fov each apply to one kind of projection, and IsPerspective chooses
    /// which.
    /// </summary>
    double OrthographicHeight { get; set; }
    double Fov { get; set; }
    bool FovIsHeight { get; }
    dvec3 Eye { get; }
    dvec3 Direction { get; }
    dvec3 Up { get; }
    void Set(dvec3 eye, dvec3 direction, dvec3 up);
}

/// <summary>
/// SetDrawingColor, SetLineStipple and SetLineWidth set drawing state for the Draw calls that
/// follow them. DrawPoints instead takes its own colour.
/// </summary>
public interface IView
{
    ICamera Camera { get; set; }
    void AddObserver(IViewObserver observer);
    void RemoveObserver(IViewObserver observer);
    void Invalidate();
    void SetToolTip(string toolTip);
    void SetDrawingColor(gvec4<byte> color);
    void SetLineStipple(LineStipplePattern pattern);
    void SetLineWidth(int width);
    void DrawPoints(dvec3 point, int sizeInPixel, PointStyle style, gvec4<byte> color);
    void DrawLine(dvec3 point1, dvec3 point2);
    /// <summary>
    /// The params arrays take the vertices directly. DrawTriangles2D takes screen coordinates as
    /// dvec2 instead of model points.
    /// </summary>
    void DrawTriangleFan(params dvec3[] points);
    void DrawTriangles(params dvec3[] points);
    void DrawPolyline(params dvec3[] points);
    void DrawTriangles2D(params dvec2[] points);
    dvec2 ScreenCoords(dvec3 point);
    /// <summary>
    /// Returns the ray under the pixel at x, y as a pair of model-space vectors.
    /// </summary>
    Tuple<dvec3, dvec3> PickRay(int x, int y);
    IComponentInstance? PickInstance(int x, int y);
    /// <summary>
    /// Both input points are optional, so a call with no arguments passes two nulls.
    /// </summary>
    void LockInference(IInputPoint? inputPoint = null, IInputPoint? inputPoint2 = null);
    void SetColorFromLine(dvec3 point1, dvec3 point2);
    int ViewportWidth { get; }
    int ViewportHeight { get; }
}

/// <summary>
/// A point in the model found under the cursor, together with the edge, face or vertex it lies on
/// and the transformation of its context.
/// </summary>
public interface IInputPoint
{
    bool NeedsDisplay { get; }
    IEdge Edge { get; }
    IFace Face { get; }
    dvec3 Position { get; }
    string ToolTip { get; }
    dmat4 Transformation { get; }
    bool IsValid { get; }
    IEntity Vertex { get; }
    void Clear();
    void CopyFrom(IInputPoint source);
    int DegreesOfFreedom();
    int Depth();
    void Draw(IView view);
    /// <summary>
    /// The other input point is the one this pick is inferred relative to. The bool tells whether
    /// the pick found a point.
    /// </summary>
    bool Pick(IView view, int x, int y, IInputPoint other);
    void Initialize(dvec3 point);
}

/// <summary>
/// A tool set on the model with IModel.SelectTool or PushTool. Each input and drawing callback
/// receives the view to draw into or invalidate.
/// </summary>
public interface ITool
{
    void Activate();
    void Deactivate(IView view);
    void Suspend(IView view);
    void Resume(IView view);
    Tuple<dvec3, dvec3> GetExtents();
    void Draw(IView view);
    void OnKeyDown(Keys key, int repeat, int flags, IView view);
    void OnKeyUp(Keys key, int repeat, int flags, IView view);
    void OnLeftButtonDown(int flags, int x, int y, IView view);
    void OnLeftButtonUp(int flags, int x, int y, IView view);
    void OnMouseMove(int flags, int x, int y, IView view);
    /// <summary>
    /// The only member with a default body, so tools that ignore cancellation need not implement
    /// it.
    /// </summary>
    void OnCancel(CancelReason reason, IView view) { }
}
