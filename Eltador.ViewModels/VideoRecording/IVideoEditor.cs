using System.Collections.ObjectModel;

namespace Eltador.VideoRecording;

/// <summary>
/// The video path being edited: its keyframes, its length and options, its preview, and its
/// data as stored in a path file.
/// </summary>
public partial interface IVideoEditor
{
    event EventHandler? PreviewStarted;

    event EventHandler? PreviewStopped;

    event EventHandler<VideoPathChangedEventArgs>? PathChanged;

    event EventHandler? PathPropertiesChanged;

    ReadOnlyObservableCollection<VideoPathKeyframe> Keyframes { get; }

    TimeSpan PathLength { get; set; }

    bool EaseInOut { get; set; }

    bool ShakyCam { get; set; }

    bool IsPreviewing { get; }

    int GetVideoPathkeyframeCount();

    byte[] GetVideoPath();

    /// <summary>Replaces the path with the given data (null clears it).</summary>
    void SetVideoPath(byte[]? data, bool isDocumentSwitch);

    /// <summary>Adds a keyframe at the renderer's current camera.</summary>
    void InsertKeyframe(int index);

    void DeleteKeyframe(VideoPathKeyframe keyframe);

    /// <summary>Tells that a keyframe's values changed, so the path is modified.</summary>
    void UpdateKeyframe(VideoPathKeyframe keyframe);

    /// <summary>Takes the renderer's current camera into the keyframe.</summary>
    void ReplaceKeyframeCamera(VideoPathKeyframe keyframe);

    void Clear();

    void StartPreview();

    void StopPreview();
}
