using Eltador.Cad.FlatWorld;
using Eltador.SceneModel;

namespace Eltador.ViewModels;

/// <summary>
/// The renderer's scene as the views work with it: its placed assets, drag selection, placeholder
/// rotation snapping and the clicks the renderer reports.
/// </summary>
public partial class EltadorScene : Scene
{
    private bool _isDragSelectionEnabled;
    private bool _isDragSelectionInProgress;
    private bool _isInteractionEnabled = true;
    private bool _isPlaceholderCreationInProgress;
    private float _placeholderRotationSnappingDegrees;
    private IFlatWorldHandle? _flatWorldHandle;

    /// <summary>The flat world handed to the renderer.</summary>
    public IFlatWorldHandle? FlatWorldHandle
    {
        get => _flatWorldHandle;
        set => SetProperty(ref _flatWorldHandle, value);
    }

    public EltadorScene(AssetsSceneModel assets)
    {
        Assets = assets;
    }

    public event EventHandler<DragSelectionEventArgs>? DragSelectionStarted;

    public event EventHandler<EventArgs>? InvalidSurfaceClick;

    public event EventHandler<EventArgs>? MouseMoveAfterInvalidSurfaceClick;

    public AssetsSceneModel Assets { get; }

    public bool IsDragSelectionEnabled
    {
        get => _isDragSelectionEnabled;
        set => SetProperty(ref _isDragSelectionEnabled, value);
    }

    public bool IsDragSelectionInProgress
    {
        get => _isDragSelectionInProgress;
        set => SetProperty(ref _isDragSelectionInProgress, value);
    }

    public bool IsInteractionEnabled
    {
        get => _isInteractionEnabled;
        set => SetProperty(ref _isInteractionEnabled, value);
    }

    public bool IsPlaceholderCreationInProgress
    {
        get => _isPlaceholderCreationInProgress;
        set => SetProperty(ref _isPlaceholderCreationInProgress, value);
    }

    /// <summary>The step placeholder rotation snaps to; 0 turns snapping off.</summary>
    public float PlaceholderRotationSnappingDegrees
    {
        get => _placeholderRotationSnappingDegrees;
        set => SetProperty(ref _placeholderRotationSnappingDegrees, value);
    }

    /// <summary>Starts a drag selection (the renderer reports one); its observers follow it.</summary>
    public DragSelectionEventArgs StartDragSelection()
    {
        var selection = new DragSelectionEventArgs();
        IsDragSelectionInProgress = true;
        DragSelectionStarted?.Invoke(this, selection);
        return selection;
    }

    public void RaiseInvalidSurfaceClick() => InvalidSurfaceClick?.Invoke(this, EventArgs.Empty);

    public void RaiseMouseMoveAfterInvalidSurfaceClick() => MouseMoveAfterInvalidSurfaceClick?.Invoke(this, EventArgs.Empty);
}
