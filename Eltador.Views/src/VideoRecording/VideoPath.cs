using Eltador.Cad.Documents;

namespace Eltador.Views.VideoRecording;

/// <summary>
/// Represents a camera path from <see cref="VideoCaptureState"/>.
/// </summary>
public sealed class VideoPath : ObservableObject
{
    private byte[] _data;
    private int _keyframeCount;
    private VideoPathState _state;

    /// <summary>
    /// Gets the document that this video path belongs to.
    /// </summary>
    public ICadDocument? Document
    {
        get;
    }

    /// <summary>
    /// Gets the data of the camera path file.
    /// </summary>
    public byte[] Data
    {
        get => _data;
        internal set => SetProperty(ref _data, value);
    }

    /// <summary>
    /// Gets the number of keyframes in the camera path file.
    /// </summary>
    public int KeyframeCount
    {
        get => _keyframeCount;
        internal set
        {
            // IsValid depends on the count, so its change is raised only when the count really
            // changes.
            if (SetProperty(ref _keyframeCount, value))
            {
                RaisePropertyChanged(nameof(IsValid));
            }
        }
    }

    /// <summary>
    /// Gets whether the path contains at least two keyframes.
    /// </summary>
    public bool IsValid => KeyframeCount >= 2;

    /// <summary>
    /// Gets the state of the path or <see cref="VideoPathState.Dirty"/> if the path was modified in the session.
    /// This is the case when a new path was recorded or an existing one was opened from disk.
    /// Note: At runtime, camera keyframes can be edited or deleted. A path with this state will confirm the user action
    /// when closing the document or opening another path file.
    /// </summary>
    public VideoPathState State
    {
        get => _state;
        internal set => SetProperty(ref _state, value);
    }

    /// <summary>
    /// Will only be called when a new video path is recorded or loaded.
    /// </summary>
    public VideoPath(ICadDocument document, byte[] data, int keyframeCount, VideoPathState state)
    {
        Document = document;
        _data = data;
        // Goes through the property setters, so change notifications are raised during
        // construction too.
        KeyframeCount = keyframeCount;
        State = state;
    }
}
