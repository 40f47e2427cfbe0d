/*
 * Declares the timeline's styled properties and insert command, plus the nullable per-instance
 * fields for hover, insert target and the last mouse position.
 */
using Avalonia;
using Avalonia.Media;
using Eltador.AvaloniaTheme;
using Eltador.VideoRecording;

namespace Eltador.Views.VideoRecording;

// The declarations Timeline.cs registers in its static constructor and uses.
public partial class Timeline
{
    public static readonly StyledProperty<IList<VideoPathKeyframe>> KeyframesProperty;
    public static readonly StyledProperty<VideoPathKeyframe> SelectedKeyframeProperty;
    public static readonly StyledProperty<Geometry> KeyframeGeometryProperty;
    public static readonly StyledProperty<Geometry> KeyframeCapGeometryProperty;
    public static readonly StyledProperty<Geometry> InsertKeyframeGeometryProperty;
    /// <summary>
    /// Background is the only brush among these properties that may be null.
    /// </summary>
    public static readonly StyledProperty<IBrush?> BackgroundProperty;
    /// <summary>
    /// Fill and stroke pairs follow for a keyframe in its normal, hover and selected states, each
    /// brush paired with the pen after it.
    /// </summary>
    public static readonly StyledProperty<IBrush> KeyframeFillProperty;
    public static readonly StyledProperty<IPen> KeyframeStrokeProperty;
    public static readonly StyledProperty<IBrush> KeyframeHoverFillProperty;
    public static readonly StyledProperty<IPen> KeyframeHoverStrokeProperty;
    public static readonly StyledProperty<IBrush> KeyframeSelectedFillProperty;
    public static readonly StyledProperty<IPen> KeyframeSelectedStrokeProperty;

    /// <summary>Inserts a keyframe at the index given as parameter.</summary>
    public static readonly RoutedCommand InsertKeyframeCommand;

    /// <summary>
    /// Delegate field holding any number of filter handlers, or null while none is attached.
    /// </summary>
    private EventHandler<KeyframeFilterEventArgs>? _keyframeFilter;
    private WeakSubscriptionLifetime? _keyFramesCollectionSubscriptionLifetime;
    private VideoPathKeyframe? _hoveredKeyframe;
    private VideoPathKeyframe? _insertKeyframeTarget;
    private bool _pathIsSingularity;
    private Point _lastMousePosition;
}
