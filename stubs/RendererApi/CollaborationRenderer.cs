// Stand-in for the renderer's side of the collaboration mode (the native renderer draws the issue
// markers, owns the camera, which video keyframes also record, and takes the screenshots): it keeps the markers it is asked to show, a
// camera that issues read and move and that the live session's camera sets, and takes its screenshots of its one plain frame.
using Eltador.ViewModels.Collaboration;
using Eltador.ViewModels.Renderer;
using GlmSharp;
using SkiaSharp;

namespace Eltador.RendererApi.StandIn;

/// <summary>The issue markers shown, by viewport: where each stands.</summary>
public class RendererIssueMarkers : IRendererIssuesManager
{
    private readonly Dictionary<IViewport, dvec3?> _markers = new();

    public IReadOnlyDictionary<IViewport, dvec3?> Markers => _markers;

    public void Add(IViewport viewport) => _markers[viewport] = viewport.Position;

    public void Remove(IViewport viewport) => _markers.Remove(viewport);

    public void Clear() => _markers.Clear();

    public void Update(IViewport viewport)
    {
        if (_markers.ContainsKey(viewport))
        {
            _markers[viewport] = viewport.Position;
        }
    }
}

/// <summary>The renderer's camera: where it stands, where it looks and which way is up.</summary>
public class RendererCamera : ICollaborationIssueCameraAdapter, IRendererCamera
{
    /// <summary>How far ahead of the camera the centre of the view is taken to lie, in metres.</summary>
    public const double FocusDistance = 5.0;

    private IssueCamera? _beforeIssue;

    public IssueCamera Current { get; private set; } = new(new dvec3(0, 1.7, 0), new dvec3(0, 0, -1), new dvec3(0, 1, 0));

    public void SetCameraToCurrentEltadorCamera(IViewport viewport) => viewport.CameraPosition = Current;

    public void ResetCamera()
    {
        if (_beforeIssue is { } camera)
        {
            Current = camera;
            _beforeIssue = null;
        }
    }

    public Task MoveCameraToAsync(IViewport viewport)
    {
        if (viewport.CameraPosition is { } camera)
        {
            _beforeIssue ??= Current;
            Current = camera;
        }
        return Task.CompletedTask;
    }

    /// <summary>Takes the camera the live session sent: its orientation turns the camera's right, direction and up (X, Y, Z) into the world's.</summary>
    public void SetCamera(Eltador.Cad.Views.Camera camera)
    {
        var axes = camera.Orientation.ToMat3;
        Current = new IssueCamera(camera.Position, axes.Column1, axes.Column2);
    }

    public dvec3 GetViewCenterPosition() => Current.Position + Current.Direction.Normalized * FocusDistance;
}

/// <summary>Screenshots of the renderer: its plain grey frame as a PNG.</summary>
public class RendererThumbnailCreator : IThumbnailCreator
{
    public Task<byte[]> CreateViewportScreenshotAsync()
    {
        using var bitmap = new SKBitmap(640, 360);
        bitmap.Erase(new SKColor(0x50, 0x50, 0x50));
        using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        return Task.FromResult(data.ToArray());
    }
}
