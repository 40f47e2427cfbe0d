// Stand-in for the renderer (a program of its own that is not rebuilt): the live viewport the
// CAD plug-in pushes a session to. It keeps what it receives, the latest of each kind (and the
// session's event queue), and counts the worlds and progress reports, and can write the last world
// as text.
using Eltador.Cad;
using Eltador.Cad.ExportedWorld;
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
    /// <summary>The event queue of the session that last called.</summary>
    public ISynchronizedEventQueue? EventQueue { get; private set; }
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
        EventQueue = eventQueue;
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
        EventQueue = eventQueue;
        Context = viewportContext;
        Content = viewContent;
        // A scene's transition sends its world and camera on one frame and its sun on another: what a
        // frame does not carry stays as it was.
        Camera = viewContent.Camera ?? Camera;
        SunPosition = viewContent.SunPosition ?? SunPosition;
        SectionPlane = viewContent.GlobalSectionPlanes;
        if (viewContent.World is not null)
        {
            Add(viewContent.World);
        }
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

    /// <summary>
    /// Writes the last world received as text: each instance (flat id, export id, definition) with
    /// its origin in the renderer's space (metres, Y up), face count, a light's intensity and
    /// visibility, one a line.
    /// </summary>
    public void WriteWorld(TextWriter writer)
    {
        var handle = Worlds.LastOrDefault();
        if (handle == null)
        {
            writer.WriteLine("no world");
            return;
        }
        Write(handle.World.Geometry, handle.World.Geometry.Transformation, [], 0);
        writer.WriteLine($"materials: {string.Join(", ", handle.World.Materials.Materials.Select(m => $"{m.Key} {m.Value.Material.Name}"))}");

        void Write(ExportedModelInstance instance, dmat4 transformation, ExportId[] parentPath, int depth)
        {
            var path = new TreePath([.. parentPath, instance.Id]);
            var origin = transformation * new dvec4(0, 0, 0, 1);
            var faces = instance.Definition.Content?.Faces ?? [];
            writer.WriteLine(FormattableString.Invariant(
                $"{new string(' ', depth * 2)}#{handle.InstanceIds.GetValueOrDefault(path)} {instance.Id} -> {instance.Definition.Id} at ({origin.x:0.###}, {origin.y:0.###}, {origin.z:0.###}), {faces.Length} face(s){(faces.Any(f => !f.IsLayerVisible) ? $", {faces.Count(f => !f.IsLayerVisible)} on hidden layers" : "")}{(instance.Definition.Content is ExportedLight light ? $", light of {light.Intensity:0.###}" : "")}{(instance.IsVisible && instance.IsLayerVisible ? "" : ", hidden")}"));
            foreach (var child in instance.Definition.SubInstances)
            {
                Write(child, transformation * child.Transformation, path.PathFromRootToLeaf, depth + 1);
            }
        }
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
