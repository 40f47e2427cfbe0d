/*
 * Owns the active document's video path in memory and serialises it to and from XML. Every change
 * to the keyframe list or to a timestamp override goes through UpdateTimestamps, which renumbers
 * the keyframes and recomputes their effective times, then raises PathChanged with the kind of
 * change; changes to length or options raise PathPropertiesChanged. Keyframes take their camera
 * from the optional renderer camera when added or replaced. Preview here is only a flag with start
 * and stop events, and it needs at least two keyframes.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Xml.Linq;
using Eltador.ViewModels.Collaboration;
using Eltador.ViewModels.Renderer;
using GlmSharp;

namespace Eltador.VideoRecording;

/// <summary>
/// Holds the video path of the active document: keyframes, length and options. The path is
/// stored as XML (the format of <c>Eltador_VideoPath.xml</c>): a VideoPath element with the
/// length and options, holding one Keyframe element per keyframe with its overrides and the
/// camera it records (a keyframe takes the renderer's camera when it is added or replaced).
/// </summary>
public sealed partial class VideoPathEditor : IVideoEditor
{
    /// <summary>
    /// Used for a new editor, after Clear, and when SetVideoPath gets null or empty data.
    /// </summary>
    private static readonly TimeSpan DefaultPathLength = TimeSpan.FromSeconds(10);

    private readonly ObservableCollection<VideoPathKeyframe> _keyframes = [];
    private TimeSpan _pathLength = DefaultPathLength;
    private bool _easeInOut;
    private bool _shakyCam;
    /// <summary>
    /// Without a renderer camera, keyframes get no camera and are saved without a Camera element.
    /// </summary>
    private readonly IRendererCamera? _camera;

    public VideoPathEditor(IRendererCamera? camera = null)
    {
        _camera = camera;
        Keyframes = new ReadOnlyObservableCollection<VideoPathKeyframe>(_keyframes);
    }

    public event EventHandler? PreviewStarted;
    public event EventHandler? PreviewStopped;
    public event EventHandler<VideoPathChangedEventArgs>? PathChanged;
    public event EventHandler? PathPropertiesChanged;

    public ReadOnlyObservableCollection<VideoPathKeyframe> Keyframes { get; }

    public bool IsPreviewing { get; private set; }

    public TimeSpan PathLength
    {
        get => _pathLength;
        set
        {
            if (_pathLength == value) return;
            _pathLength = value;
            // Keyframes without an override are spread over the length, so their times move with
            // it.
            UpdateTimestamps();
            PathPropertiesChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public bool EaseInOut
    {
        get => _easeInOut;
        set
        {
            if (_easeInOut == value) return;
            _easeInOut = value;
            PathPropertiesChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public bool ShakyCam
    {
        get => _shakyCam;
        set
        {
            if (_shakyCam == value) return;
            _shakyCam = value;
            PathPropertiesChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public int GetVideoPathkeyframeCount() => _keyframes.Count;

    public byte[] GetVideoPath()
    {
        // Null overrides are left out as attributes, and length and timestamps are stored as
        // ticks.
        var root = new XElement("VideoPath",
            new XAttribute("length", _pathLength.Ticks),
            new XAttribute("easeInOut", _easeInOut),
            new XAttribute("shakyCam", _shakyCam),
            _keyframes.Select(kf => new XElement("Keyframe",
                Attribute("timestamp", kf.Timestamp?.Ticks),
                Attribute("timeOfDay", kf.TimeOfDay?.Ticks),
                Attribute("focalDistance", kf.FocalDistance),
                Attribute("fieldOfView", kf.FieldOfView),
                kf.Camera is { } camera
                    ? new XElement("Camera", Vector("position", camera.Position), Vector("direction", camera.Direction), Vector("up", camera.Up))
                    : null)));
        using var stream = new MemoryStream();
        new XDocument(root).Save(stream);
        return stream.ToArray();
    }

    /// <summary>Throws FormatException or XmlException when the data is no video path.</summary>
    public void SetVideoPath(byte[]? data, bool isDocumentSwitch)
    {
        // Everything is parsed into locals first, so a throw leaves the current path untouched.
        var keyframes = new List<VideoPathKeyframe>();
        var length = DefaultPathLength;
        bool easeInOut = false, shakyCam = false;
        if (data is { Length: > 0 })
        {
            using var stream = new MemoryStream(data);
            var root = XDocument.Load(stream).Root;
            if (root?.Name != "VideoPath")
                throw new FormatException("The data is no video path.");
            // The length attribute must be present; missing option attributes read as false.
            length = TimeSpan.FromTicks((long)root.Attribute("length")!);
            easeInOut = (bool?)root.Attribute("easeInOut") ?? false;
            shakyCam = (bool?)root.Attribute("shakyCam") ?? false;
            foreach (var element in root.Elements("Keyframe"))
            {
                keyframes.Add(new VideoPathKeyframe
                {
                    Timestamp = Ticks(element, "timestamp"),
                    TimeOfDay = Ticks(element, "timeOfDay"),
                    FocalDistance = (double?)element.Attribute("focalDistance"),
                    FieldOfView = (double?)element.Attribute("fieldOfView"),
                    Camera = element.Element("Camera") is { } camera
                        ? new IssueCamera(Vector(camera, "position"), Vector(camera, "direction"), Vector(camera, "up"))
                        : null,
                });
            }
        }

        // Fields are set directly, raising no PathPropertiesChanged; VideoEditorViewModel re-reads
        // length and options on PathChanged anyway.
        _pathLength = length;
        _easeInOut = easeInOut;
        _shakyCam = shakyCam;
        _keyframes.Clear();
        foreach (var keyframe in keyframes)
            _keyframes.Add(keyframe);
        UpdateTimestamps();
        // The whole path was replaced: the capture state reads it back as Reset, not as an edit.
        PathChanged?.Invoke(this, new VideoPathChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public void InsertKeyframe(int index)
    {
        // The index is clamped, so an out-of-range one inserts at an end: with 3 keyframes, index
        // 7 appends at 3 and -1 inserts at 0.
        _keyframes.Insert(Math.Clamp(index, 0, _keyframes.Count), new VideoPathKeyframe { Camera = _camera?.Current });
        UpdateTimestamps();
        PathChanged?.Invoke(this, new VideoPathChangedEventArgs(NotifyCollectionChangedAction.Add));
    }

    public void DeleteKeyframe(VideoPathKeyframe keyframe)
    {
        // A keyframe not in the path is an argument error rather than a silent no-op.
        if (!_keyframes.Remove(keyframe))
            throw new ArgumentException("The keyframe is not part of the path.", nameof(keyframe));
        UpdateTimestamps();
        PathChanged?.Invoke(this, new VideoPathChangedEventArgs(NotifyCollectionChangedAction.Remove));
    }

    public void UpdateKeyframe(VideoPathKeyframe keyframe)
    {
        // The caller already changed the keyframe; the recompute picks up a changed timestamp
        // override.
        UpdateTimestamps();
        PathChanged?.Invoke(this, new VideoPathChangedEventArgs(NotifyCollectionChangedAction.Replace));
    }

    public void ReplaceKeyframeCamera(VideoPathKeyframe keyframe)
    {
        // A camera change moves no times, so timestamps are not recomputed.
        keyframe.Camera = _camera?.Current;
        PathChanged?.Invoke(this, new VideoPathChangedEventArgs(NotifyCollectionChangedAction.Replace));
    }

    public void Clear()
    {
        _keyframes.Clear();
        // With no keyframes left there are no timestamps to recompute.
        _pathLength = DefaultPathLength;
        PathChanged?.Invoke(this, new VideoPathChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public void StartPreview()
    {
        // Same two-keyframe minimum as VideoEditorViewModel.PathHasLength; repeated starts raise
        // no second event.
        if (IsPreviewing || _keyframes.Count < 2) return;
        IsPreviewing = true;
        PreviewStarted?.Invoke(this, EventArgs.Empty);
    }

    public void StopPreview()
    {
        if (!IsPreviewing) return;
        IsPreviewing = false;
        PreviewStopped?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Keyframes without a timestamp override are spread evenly over the path length, keyframe 0
    /// at zero and the last one at the end.
    /// </summary>
    private void UpdateTimestamps()
    {
        for (var i = 0; i < _keyframes.Count; i++)
        {
            var keyframe = _keyframes[i];
            // Index is refreshed here, which VideoEditorViewModel's skip commands rely on.
            keyframe.Index = i;
            // Example: length 10 s and three keyframes give 0, 5 and 10 s; if the middle one
            // overrides 2 s, the others stay at 0 and 10 s, since the spread ignores overrides. A
            // single keyframe sits at zero.
            keyframe.EffectiveTimestamp = keyframe.Timestamp
                ?? (_keyframes.Count < 2 ? TimeSpan.Zero : _pathLength * i / (_keyframes.Count - 1));
        }
    }

    /// <summary>
    /// Returning null omits the attribute, which XElement ignores; invariant culture keeps the
    /// decimal point a dot.
    /// </summary>
    private static XAttribute? Attribute(string name, object? value) =>
        value is null ? null : new XAttribute(name, Convert.ToString(value, CultureInfo.InvariantCulture)!);

    /// <summary>
    /// The round-trip format writes doubles that parse back to the same value.
    /// </summary>
    private static XAttribute Vector(string name, dvec3 value) =>
        new(name, string.Join(" ", new[] { value.x, value.y, value.z }.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));

    private static dvec3 Vector(XElement element, string name)
    {
        // Expects at least three space-separated numbers; fewer make the indexing throw.
        var values = ((string)element.Attribute(name)!).Split(' ').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        return new dvec3(values[0], values[1], values[2]);
    }

    /// <summary>
    /// A missing attribute gives null, meaning no override.
    /// </summary>
    private static TimeSpan? Ticks(XElement element, string name) =>
        (long?)element.Attribute(name) is { } ticks ? TimeSpan.FromTicks(ticks) : null;
}
