using System.Collections.Specialized;
using Eltador.VideoRecording;

namespace Eltador.ViewModels.VideoRecording;

/// <summary>
/// The video mode's path editor and timeline: the keyframes of the path, the selected one, the
/// path's length and options, and the preview.
/// </summary>
public sealed partial class VideoEditorViewModel : ObservableObject
{
    private readonly IVideoEditor _videoEditor;
    private VideoPathKeyframe? _selectedKeyframe;
    private KeyframeViewModel? _keyframeViewModel;

    public VideoEditorViewModel(IVideoEditor videoEditor)
    {
        _videoEditor = videoEditor;
        ((INotifyCollectionChanged)_videoEditor.Keyframes).CollectionChanged += (_, _) =>
        {
            RaisePropertyChanged(nameof(PathHasLength));
            if (_selectedKeyframe is not null && !Keyframes.Contains(_selectedKeyframe))
                SelectedKeyframe = null;
        };
        _videoEditor.PreviewStarted += (_, _) => RaisePropertyChanged(nameof(IsPreviewing));
        _videoEditor.PreviewStopped += (_, _) => RaisePropertyChanged(nameof(IsPreviewing));
        _videoEditor.PathChanged += (_, _) => RaisePathPropertiesChanged();
        _videoEditor.PathPropertiesChanged += (_, _) => RaisePathPropertiesChanged();
    }

    private void RaisePathPropertiesChanged()
    {
        RaisePropertyChanged(nameof(PathLength));
        RaisePropertyChanged(nameof(EaseInOut));
        RaisePropertyChanged(nameof(ShakyCam));
    }

    public IList<VideoPathKeyframe> Keyframes => _videoEditor.Keyframes;

    /// <summary>A path needs two keyframes to have a length (to be previewed, saved or exported).</summary>
    public bool PathHasLength => Keyframes.Count >= 2;

    public bool IsPreviewing => _videoEditor.IsPreviewing;

    public TimeSpan PathLength
    {
        get => _videoEditor.PathLength;
        set => _videoEditor.PathLength = value;
    }

    public bool EaseInOut
    {
        get => _videoEditor.EaseInOut;
        set => _videoEditor.EaseInOut = value;
    }

    public bool ShakyCam
    {
        get => _videoEditor.ShakyCam;
        set => _videoEditor.ShakyCam = value;
    }

    public VideoPathKeyframe? SelectedKeyframe
    {
        get => _selectedKeyframe;
        set
        {
            if (!SetProperty(ref _selectedKeyframe, value)) return;
            KeyframeViewModel = value is null ? null : new KeyframeViewModel(_videoEditor, value);
        }
    }

    /// <summary>The selected keyframe's editor, null while none is selected.</summary>
    public KeyframeViewModel? KeyframeViewModel
    {
        get => _keyframeViewModel;
        private set => SetProperty(ref _keyframeViewModel, value);
    }

    public void CreateNewPath()
    {
        SelectedKeyframe = null;
        _videoEditor.Clear();
    }

    public void AppendKeyframe() => InsertKeyframe(Keyframes.Count);

    public void InsertKeyframe(int index)
    {
        _videoEditor.InsertKeyframe(index);
        SelectedKeyframe = Keyframes[Math.Clamp(index, 0, Keyframes.Count - 1)];
    }

    public void DeleteKeyframe(VideoPathKeyframe keyframe)
    {
        if (ReferenceEquals(keyframe, SelectedKeyframe))
            SelectedKeyframe = null;
        _videoEditor.DeleteKeyframe(keyframe);
    }

    public void StartPreview() => _videoEditor.StartPreview();

    public void StopPreview() => _videoEditor.StopPreview();

    /// <summary>Selects the keyframe before the selected one (the last one when none is selected).</summary>
    public void SkipBackward() =>
        SelectedKeyframe = Keyframes[SelectedKeyframe is null ? Keyframes.Count - 1 : Math.Max(0, SelectedKeyframe.Index - 1)];

    /// <summary>Selects the keyframe after the selected one (the first one when none is selected).</summary>
    public void SkipForward() =>
        SelectedKeyframe = Keyframes[SelectedKeyframe is null ? 0 : Math.Min(Keyframes.Count - 1, SelectedKeyframe.Index + 1)];
}
