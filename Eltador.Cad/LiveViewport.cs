/*
 * The renderer's viewport the plug-in pushes to, and the wrapper that hands each call the event
 * queue of the session.
 */
using Eltador.Cad.Documents;
using Eltador.Cad.FlatWorld;
using Eltador.Cad.Views;
using Eltador.Threading;
using GlmSharp;

namespace Eltador.Cad.RenderingSync;

/// <summary>The renderer's side of a live session; each call gets the queue its events go through.</summary>
public interface ILiveViewport
{
    IExportProgress StartExport(ISynchronizedEventQueue eventQueue);
    void FinishExport(ISynchronizedEventQueue eventQueue);
    /// <summary>
    /// isCsOnly has no default here; only the wrapper's InitializeContext defaults it to false.
    /// </summary>
    void InitializeContext(ISynchronizedEventQueue eventQueue, ViewportContext viewportContext, ViewContent viewContent, bool isCsOnly);
    void SetWorld(ISynchronizedEventQueue eventQueue, IFlatWorldHandle world);
    void SetCamera(ISynchronizedEventQueue eventQueue, Camera camera);
    void SetCameraSyncState(ISynchronizedEventQueue eventQueue, bool isEnabled);
    void SetSunPosition(ISynchronizedEventQueue eventQueue, SunPosition? sunPosition);
    /// <summary>
    /// Takes one optional dvec4 despite the plural name; the wrapper and ViewContent use the same
    /// type.
    /// </summary>
    void SetGlobalSectionPlanes(ISynchronizedEventQueue eventQueue, dvec4? sectionPlane);
    void SetViewportResolution(ISynchronizedEventQueue eventQueue, int width, int height);
    void SetAreLiveUpdatesRequested(ISynchronizedEventQueue eventQueue, bool areRequested);
}

public interface ISynchronizedLiveViewport
{
    /// <summary>
    /// Exposes the wrapped viewport and its queue, so callers can reach them directly, for example
    /// to pass a different queue to a call.
    /// </summary>
    ILiveViewport LiveViewport { get; }
    ISynchronizedEventQueue EventQueue { get; }
    IExportProgress StartExport();
    void FinishExport();
    void InitializeContext(ViewportContext viewportContext, ViewContent viewContent, bool isCsOnly = false);
    void SetWorld(IFlatWorldHandle world);
    void SetCamera(Camera camera);
    void SetCameraSyncState(bool isEnabled);
    void SetSunPosition(SunPosition? sunPosition);
    void SetGlobalSectionPlanes(dvec4? sectionPlane);
    void SetViewportResolution(int width, int height);
    void SetAreLiveUpdatesRequested(bool areRequested);
}

/// <summary>
/// Binds one viewport to one queue for the whole life of the wrapper. Every member forwards to
/// LiveViewport with EventQueue as its first argument and adds no locking, checks or state of its
/// own, so the viewport sees each call unchanged.
/// </summary>
public class SynchronizedLiveViewport(ILiveViewport liveViewport, ISynchronizedEventQueue eventQueue) : ISynchronizedLiveViewport
{
    public ILiveViewport LiveViewport { get; } = liveViewport;
    public ISynchronizedEventQueue EventQueue { get; } = eventQueue;

    /// <summary>
    /// Returns whatever progress object the viewport hands back; the wrapper does not keep it.
    /// </summary>
    public IExportProgress StartExport() => LiveViewport.StartExport(EventQueue);
    public void FinishExport() => LiveViewport.FinishExport(EventQueue);
    public void InitializeContext(ViewportContext viewportContext, ViewContent viewContent, bool isCsOnly = false) =>
        LiveViewport.InitializeContext(EventQueue, viewportContext, viewContent, isCsOnly);
    public void SetWorld(IFlatWorldHandle world) => LiveViewport.SetWorld(EventQueue, world);
    public void SetCamera(Camera camera) => LiveViewport.SetCamera(EventQueue, camera);
    public void SetCameraSyncState(bool isEnabled) => LiveViewport.SetCameraSyncState(EventQueue, isEnabled);
    public void SetSunPosition(SunPosition? sunPosition) => LiveViewport.SetSunPosition(EventQueue, sunPosition);
    public void SetGlobalSectionPlanes(dvec4? sectionPlane) => LiveViewport.SetGlobalSectionPlanes(EventQueue, sectionPlane);
    public void SetViewportResolution(int width, int height) => LiveViewport.SetViewportResolution(EventQueue, width, height);
    public void SetAreLiveUpdatesRequested(bool areRequested) => LiveViewport.SetAreLiveUpdatesRequested(EventQueue, areRequested);
}

/// <summary>What a live viewport shows: a view of a document, or the document's own camera.</summary>
public record ViewportContext(ICadDocument Document, ICadView? View)
{
    /// <summary>
    /// Takes the document from the view itself, so the pair cannot disagree; CreateFromDocument
    /// leaves View null instead.
    /// </summary>
    public static ViewportContext CreateFromView(ICadView view) => new(view.Document, view);

    public static ViewportContext CreateFromDocument(ICadDocument document) => new(document, null);
}

public record ViewContent
{
    /// <summary>
    /// Defaults to null!, so creators must supply a world; the other parts may stay null.
    /// </summary>
    public IFlatWorldHandle World { get; init; } = null!;
    /// <summary>
    /// Nullable here, while SetCamera takes a non-null Camera; SunPosition and GlobalSectionPlanes
    /// keep the nullable types their setters take.
    /// </summary>
    public Camera? Camera { get; init; }
    public SunPosition? SunPosition { get; init; }
    public dvec4? GlobalSectionPlanes { get; init; }
}
