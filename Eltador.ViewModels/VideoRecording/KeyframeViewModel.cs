/*
 * Binds one keyframe's optional overrides to the view. Each value property writes straight to the
 * keyframe, lets the editor recompute the path, and raises both its own name and its Override
 * flag, since the flag is just whether the value is set.
 */
using Eltador.VideoRecording;

namespace Eltador.ViewModels.VideoRecording;

/// <summary>
/// Edits the overrides of one keyframe; turning an override on starts it from the value the path
/// has there, turning it off drops it.
/// </summary>
public sealed partial class KeyframeViewModel : ObservableObject
{
    /// <summary>
    /// Starting values for an override that is switched on; setting an Override flag to true again
    /// also resets the value to these.
    /// </summary>
    private static readonly TimeSpan DefaultTimeOfDay = TimeSpan.FromHours(12);
    private const double DefaultFocalDistance = 10;
    private const double DefaultFieldOfView = 60;

    private readonly IVideoEditor _videoEditor;

    public KeyframeViewModel(IVideoEditor videoEditor, VideoPathKeyframe keyframe)
    {
        _videoEditor = videoEditor;
        Keyframe = keyframe;
    }

    public VideoPathKeyframe Keyframe { get; }

    public TimeSpan? Timestamp
    {
        get => Keyframe.Timestamp;
        set => Update(() => Keyframe.Timestamp = value, nameof(Timestamp), nameof(OverrideTimestamp));
    }

    public bool OverrideTimestamp
    {
        get => Keyframe.Timestamp.HasValue;
        // Switching on pins the timestamp the path currently gives this keyframe, so it does not
        // move; switching off returns it to the even spread.
        set => Timestamp = value ? Keyframe.EffectiveTimestamp : null;
    }

    public TimeSpan? TimeOfDay
    {
        get => Keyframe.TimeOfDay;
        set => Update(() => Keyframe.TimeOfDay = value, nameof(TimeOfDay), nameof(OverrideTimeOfDay));
    }

    public bool OverrideTimeOfDay
    {
        get => Keyframe.TimeOfDay.HasValue;
        set => TimeOfDay = value ? DefaultTimeOfDay : null;
    }

    public double? FocalDistance
    {
        get => Keyframe.FocalDistance;
        set => Update(() => Keyframe.FocalDistance = value, nameof(FocalDistance), nameof(OverrideFocalPoint));
    }

    public bool OverrideFocalPoint
    {
        get => Keyframe.FocalDistance.HasValue;
        set => FocalDistance = value ? DefaultFocalDistance : null;
    }

    public double? FieldOfView
    {
        get => Keyframe.FieldOfView;
        set => Update(() => Keyframe.FieldOfView = value, nameof(FieldOfView), nameof(OverrideFieldOfView));
    }

    public bool OverrideFieldOfView
    {
        get => Keyframe.FieldOfView.HasValue;
        set => FieldOfView = value ? DefaultFieldOfView : null;
    }

    /// <summary>Takes the renderer's current camera into the keyframe.</summary>
    public void UpdateCamera() => _videoEditor.ReplaceKeyframeCamera(Keyframe);

    private void Update(Action set, params string[] properties)
    {
        set();
        // Called after the write so the editor's timestamp recompute sees the new value, and
        // before the notifications so bound views read updated effective timestamps.
        _videoEditor.UpdateKeyframe(Keyframe);
        foreach (var property in properties)
            RaisePropertyChanged(property);
    }
}
