using Eltador.ViewModels;
using Eltador.ViewModels.Collaboration;

namespace Eltador.VideoRecording;

/// <summary>
/// One keyframe of a video path: its place in the path, its time and the values it overrides
/// (a null override keeps the value the path interpolates there), and the camera it was taken with.
/// </summary>
public sealed class VideoPathKeyframe : ObservableObject
{
    private int _index;
    private TimeSpan _effectiveTimestamp;
    private TimeSpan? _timestamp;
    private TimeSpan? _timeOfDay;
    private double? _focalDistance;
    private double? _fieldOfView;
    private IssueCamera? _camera;

    public int Index
    {
        get => _index;
        internal set => SetProperty(ref _index, value);
    }

    /// <summary>The time of the keyframe in the path: the override when set, else the evenly spread one.</summary>
    public TimeSpan EffectiveTimestamp
    {
        get => _effectiveTimestamp;
        internal set => SetProperty(ref _effectiveTimestamp, value);
    }

    public TimeSpan? Timestamp
    {
        get => _timestamp;
        set => SetProperty(ref _timestamp, value);
    }

    public TimeSpan? TimeOfDay
    {
        get => _timeOfDay;
        set => SetProperty(ref _timeOfDay, value);
    }

    public double? FocalDistance
    {
        get => _focalDistance;
        set => SetProperty(ref _focalDistance, value);
    }

    public double? FieldOfView
    {
        get => _fieldOfView;
        set => SetProperty(ref _fieldOfView, value);
    }

    /// <summary>The renderer's camera when the keyframe was added or last replaced.</summary>
    public IssueCamera? Camera
    {
        get => _camera;
        internal set => SetProperty(ref _camera, value);
    }
}
