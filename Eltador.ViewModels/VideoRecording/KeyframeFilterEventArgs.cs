namespace Eltador.VideoRecording;

/// <summary>Asks whether a keyframe is shown; Accept starts true.</summary>
public sealed class KeyframeFilterEventArgs(VideoPathKeyframe keyframe) : EventArgs
{
    public VideoPathKeyframe Keyframe { get; } = keyframe;

    public bool Accept { get; set; } = true;
}
