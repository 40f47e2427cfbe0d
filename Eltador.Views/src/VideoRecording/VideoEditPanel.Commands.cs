/*
 * Defines five routed commands, each owned by VideoEditPanel, for previewing, stopping, skipping
 * and replacing a keyframe.
 */
using Eltador.AvaloniaTheme;

namespace Eltador.Views.VideoRecording;

// The panel's own commands, bound in VideoEditPanel.axaml to the handlers of VideoEditPanel.cs.
public partial class VideoEditPanel
{
    /// <summary>
    /// These static readonly instances are shared by every panel, so bindings match a command by
    /// reference.
    /// </summary>
    public static readonly RoutedCommand PreviewVideoCommand = new("PreviewVideo", typeof(VideoEditPanel));
    public static readonly RoutedCommand StopVideoCommand = new("StopVideo", typeof(VideoEditPanel));
    public static readonly RoutedCommand SkipBackwardVideoCommand = new("SkipBackwardVideo", typeof(VideoEditPanel));
    public static readonly RoutedCommand SkipForwardVideoCommand = new("SkipForwardVideo", typeof(VideoEditPanel));
    public static readonly RoutedCommand ReplaceKeyframeCommand = new("ReplaceKeyframe", typeof(VideoEditPanel));
}
