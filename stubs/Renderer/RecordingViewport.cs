// Stand-in for the renderer (a program of its own that is not rebuilt): the live viewport the
// CAD plug-in pushes a session to. It keeps what it receives, the latest of each kind, and counts
// the worlds and progress reports.
using Eltador.Cad;
using Eltador.Cad.FlatWorld;
using Eltador.Cad.RenderingSync;
using Eltador.Cad.Views;
using Eltador.Threading;
using GlmSharp;

namespace Eltador.Renderer.StandIn;

public class RecordingViewport : ILiveViewport
{
    private readonly List<ProgressInfo> _progress = [];
    private readonly List<IFlatWorldHandle> _worlds = [];

    public bool IsExporting { get; private set; }
    public IReadOnlyList<ProgressInfo> Progress { get { lock (_progress) return [.. _progress]; } }
    public ViewportContext? Context { get; private set; }
    public ViewContent? Content { get; private set; }
    /// <summary>The worlds received: the first of InitializeContext, then each SetWorld.</summary>
    public IReadOnlyList<IFlatWorldHandle> Worlds { get { lock (_worlds) return [.. _worlds]; } }
    public Camera? Camera { get; private set; }
    public bool IsCameraSyncEnabled { get; private set; }
    public SunPosition? SunPosition { get; private set; }
    public dvec4? SectionPlane { get; private set; }
    public (int Width, int Height)? Resolution { get; private set; }
    public bool? AreLiveUpdatesRequested { get; private set; }

    /// <summary>Raised after each call, with the call's name.</summary>
    public event EventHandler<string>? Received;

    public IExportProgress StartExport(ISynchronizedEventQueue eventQueue)
    {
        IsExporting = true;
        Notify(nameof(StartExport));
        return new ExportProgress(this);
    }

    public void FinishExport(ISynchronizedEventQueue eventQueue)
    {
        IsExporting = false;
        Notify(nameof(FinishExport));
    }

    public void InitializeContext(ISynchronizedEventQueue eventQueue, ViewportContext viewportContext, ViewContent viewContent, bool isCsOnly)
    {
        Context = viewportContext;
        Content = viewContent;
        Camera = viewContent.Camera;
        SunPosition = viewContent.SunPosition;
        SectionPlane = viewContent.GlobalSectionPlanes;
        Add(viewContent.World);
        Notify(nameof(InitializeContext));
    }

    public void SetWorld(ISynchronizedEventQueue eventQueue, IFlatWorldHandle world)
    {
        Add(world);
        Notify(nameof(SetWorld));
    }

    public void SetCamera(ISynchronizedEventQueue eventQueue, Camera camera)
    {
        Camera = camera;
        Notify(nameof(SetCamera));
    }

    public void SetCameraSyncState(ISynchronizedEventQueue eventQueue, bool isEnabled)
    {
        IsCameraSyncEnabled = isEnabled;
        Notify(nameof(SetCameraSyncState));
    }

    public void SetSunPosition(ISynchronizedEventQueue eventQueue, SunPosition? sunPosition)
    {
        SunPosition = sunPosition;
        Notify(nameof(SetSunPosition));
    }

    public void SetGlobalSectionPlanes(ISynchronizedEventQueue eventQueue, dvec4? sectionPlane)
    {
        SectionPlane = sectionPlane;
        Notify(nameof(SetGlobalSectionPlanes));
    }

    public void SetViewportResolution(ISynchronizedEventQueue eventQueue, int width, int height)
    {
        Resolution = (width, height);
        Notify(nameof(SetViewportResolution));
    }

    public void SetAreLiveUpdatesRequested(ISynchronizedEventQueue eventQueue, bool areRequested)
    {
        AreLiveUpdatesRequested = areRequested;
        Notify(nameof(SetAreLiveUpdatesRequested));
    }

    private void Add(IFlatWorldHandle world)
    {
        lock (_worlds)
        {
            _worlds.Add(world);
        }
    }

    private void Notify(string call) => Received?.Invoke(this, call);

    private sealed class ExportProgress(RecordingViewport viewport) : IExportProgress
    {
        public void ReportProgress(ProgressInfo progress)
        {
            lock (viewport._progress)
            {
                viewport._progress.Add(progress);
            }
        }

        public void Dispose()
        {
        }
    }
}
