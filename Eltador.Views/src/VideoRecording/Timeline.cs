/*
 * Draws a video path's keyframes as markers along a horizontal strip and lets the pointer select a
 * keyframe or ask for a new one between two keyframes. A keyframe's x position is its effective
 * timestamp in milliseconds times PixelsPerMillisecond; when the last keyframe's timestamp is
 * zero, every position uses the keyframe index instead. Pointer moves update the shared fields
 * _lastMousePosition, _hoveredKeyframe and _insertKeyframeTarget, which Render reads to pick
 * styles and draw the insertion overlay. A press then either runs InsertKeyframeCommand or selects
 * the hovered keyframe. Changes to the Keyframes list, in place or by replacement, recompute this
 * state and keep SelectedKeyframe limited to members of the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Media;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.VideoRecording;

namespace Eltador.Views.VideoRecording;

public partial class Timeline : Control
{
    /// <summary>
    /// Registers the styled properties. Those listed in AffectsRender only trigger a redraw, while
    /// the two geometries also trigger a new measure.
    /// </summary>
    static Timeline()
    {
        KeyframesProperty = AvaloniaProperty.Register<Timeline, IList<VideoPathKeyframe>>(nameof(Keyframes));
        // Two-way by default, and coerced so that a value not contained in Keyframes becomes null.
        SelectedKeyframeProperty = AvaloniaProperty.Register<Timeline, VideoPathKeyframe>(
            nameof(SelectedKeyframe),
            defaultBindingMode: BindingMode.TwoWay,
            coerce: CoerceSelectedKeyframe);
        // The default marker is a diamond through (0,0), (11,11), (0,22) and (-11,11). The default
        // cap is its right half, with the flat edge on x = 0.
        KeyframeGeometryProperty = AvaloniaProperty.Register<Timeline, Geometry>(nameof(KeyframeGeometry), Geometry.Parse("m 0,0 11,11 -11,11 -11,-11 z"));
        KeyframeCapGeometryProperty = AvaloniaProperty.Register<Timeline, Geometry>(nameof(KeyframeCapGeometry), Geometry.Parse("m 0,0 11,11 -11,11 z"));
        // A plus sign inside a 16 by 16 box, drawn in the middle of the insertion overlay.
        InsertKeyframeGeometryProperty =
            AvaloniaProperty.Register<Timeline, Geometry>(
                nameof(InsertKeyframeGeometry),
                Geometry.Parse("M0,8 H16 M8,0 V16"));
        BackgroundProperty = Border.BackgroundProperty.AddOwner<Timeline>(new StyledPropertyMetadata<IBrush?>(new Optional<IBrush?>(Brushes.Transparent)));
        KeyframeFillProperty = AvaloniaProperty.Register<Timeline, IBrush>(nameof(KeyframeFill), Brushes.White);
        KeyframeStrokeProperty = AvaloniaProperty.Register<Timeline, IPen>(
            nameof(KeyframeStroke),
            new Pen(Brushes.Black, 1, miterLimit: 1));
        KeyframeHoverFillProperty = AvaloniaProperty.Register<Timeline, IBrush>(nameof(KeyframeHoverFill), Brushes.White);
        KeyframeHoverStrokeProperty = AvaloniaProperty.Register<Timeline, IPen>(
            nameof(KeyframeHoverStroke),
            new Pen(Brushes.Gray, 1, miterLimit: 1));
        KeyframeSelectedFillProperty = AvaloniaProperty.Register<Timeline, IBrush>(nameof(KeyframeSelectedFill), Brushes.Black);
        KeyframeSelectedStrokeProperty = AvaloniaProperty.Register<Timeline, IPen>(
            nameof(KeyframeSelectedStroke),
            new Pen(Brushes.White, 1, miterLimit: 1));
        
        InsertKeyframeCommand = new RoutedCommand("InsertKeyframe");

        AffectsRender<Timeline>(
            KeyframesProperty,
            SelectedKeyframeProperty,
            InsertKeyframeGeometryProperty,
            BackgroundProperty,
            KeyframeFillProperty,
            KeyframeStrokeProperty,
            KeyframeHoverFillProperty,
            KeyframeHoverStrokeProperty,
            KeyframeSelectedFillProperty,
            KeyframeSelectedStrokeProperty);
        AffectsMeasure<Timeline>(KeyframeGeometryProperty, KeyframeCapGeometryProperty);

        // Markers outside the strip are clipped by default, and the overlap tooltip follows the
        // pointer.
        ClipToBoundsProperty.OverrideMetadata(typeof(Timeline), new StyledPropertyMetadata<bool>(true));
        UseLayoutRoundingProperty.OverrideMetadata(typeof(Timeline), new StyledPropertyMetadata<bool>(true));
        // Runs only when the whole Keyframes value is replaced. Edits made in place arrive through
        // OnKeyframesCollectionChanged.
        KeyframesProperty.Changed.AddClassHandler<Timeline>((t, e) => t.OnKeyframesChanged(e));
        ToolTip.PlacementProperty.OverrideMetadata(typeof(Timeline), new StyledPropertyMetadata<PlacementMode>(PlacementMode.Pointer));
    
    }

    public IList<VideoPathKeyframe> Keyframes
    {
        get => GetValue(KeyframesProperty);
        set => SetValue(KeyframesProperty, value);
    }

    public VideoPathKeyframe SelectedKeyframe
    {
        get => GetValue(SelectedKeyframeProperty);
        set => SetValue(SelectedKeyframeProperty, value);
    }

    public Geometry KeyframeGeometry
    {
        get => GetValue(KeyframeGeometryProperty);
        set => SetValue(KeyframeGeometryProperty, value);
    }
    
    public Geometry KeyframeCapGeometry
    {
        get => GetValue(KeyframeCapGeometryProperty);
        set => SetValue(KeyframeCapGeometryProperty, value);
    }

    public Geometry InsertKeyframeGeometry
    {
        get => GetValue(InsertKeyframeGeometryProperty);
        set => SetValue(InsertKeyframeGeometryProperty, value);
    }
    
    public IBrush Background
    {
        get => GetValue(BackgroundProperty);
        set => SetValue(BackgroundProperty, value);
    }

    public IBrush KeyframeFill
    {
        get => GetValue(KeyframeFillProperty);
        set => SetValue(KeyframeFillProperty, value);
    }

    public IPen KeyframeStroke
    {
        get => GetValue(KeyframeStrokeProperty);
        set => SetValue(KeyframeStrokeProperty, value);
    }
    
    public IBrush KeyframeHoverFill
    {
        get => GetValue(KeyframeHoverFillProperty);
        set => SetValue(KeyframeHoverFillProperty, value);
    }

    public IPen KeyframeHoverStroke
    {
        get => GetValue(KeyframeHoverStrokeProperty);
        set => SetValue(KeyframeHoverStrokeProperty, value);
    }
    
    public IBrush KeyframeSelectedFill
    {
        get => GetValue(KeyframeSelectedFillProperty);
        set => SetValue(KeyframeSelectedFillProperty, value);
    }

    public IPen KeyframeSelectedStroke
    {
        get => GetValue(KeyframeSelectedStrokeProperty);
        set => SetValue(KeyframeSelectedStrokeProperty, value);
    }

    /// <summary>
    /// Converts time to x. In index mode the unit is one keyframe: width 300 with 4 keyframes gives
    /// 100 px per index, so index 2 sits at 200. Otherwise the last keyframe spans the width: 300
    /// px with the last keyframe at 1500 ms gives 0.2 px/ms, so a keyframe at 750 ms sits at 150.
    /// </summary>
    private double PixelsPerMillisecond
    {
        get
        {
            if (_pathIsSingularity)
            {
                return Bounds.Width / Math.Max(1, Keyframes.Count - 1);
            }

            // With no keyframes or zero width the scale is 0, and callers must guard against
            // dividing by it.
            var lastKeyframe = Keyframes.LastOrDefault();
            if (lastKeyframe == null || Bounds.Width == 0)
            {
                return 0;
            }

            return Bounds.Width / GetMilliseconds(lastKeyframe);
        }
    }

    /// <summary>
    /// Which keyframes are visible depends on the handler chain, so adding or removing a handler
    /// redraws.
    /// </summary>
    public event EventHandler<KeyframeFilterEventArgs> KeyframeFilter
    {
        add
        {
            _keyframeFilter += value;
            InvalidateVisual();
        }
        remove
        {
            _keyframeFilter -= value;
            InvalidateVisual();
        }
    }


    /// <summary>
    /// Keeps the selection either null or an item of the current Keyframes list.
    /// </summary>
    private static VideoPathKeyframe CoerceSelectedKeyframe(AvaloniaObject obj, VideoPathKeyframe baseValue) =>
        baseValue != null
        && ((Timeline)obj).Keyframes.Contains(baseValue)
            ? baseValue
            : null;

    private void OnKeyframesChanged(AvaloniaPropertyChangedEventArgs e)
    {
        // Ends the subscription to the previous list first, so a replaced list no longer drives
        // this control.
        _keyFramesCollectionSubscriptionLifetime?.Dispose();
        if (e.NewValue is INotifyCollectionChanged collection)
        {
            _keyFramesCollectionSubscriptionLifetime = new();
            CollectionChangedWeakEventManager.AddHandler(
                collection,
                OnKeyframesCollectionChanged,
                _keyFramesCollectionSubscriptionLifetime);
        }
        else
        {
            // A list that does not raise change notifications gets no subscription, so edits made
            // to it in place go unnoticed until Keyframes is set again.
            _keyFramesCollectionSubscriptionLifetime = null;
        }

        OnKeyframesChanged();
    }

    /// <summary>
    /// Only the first old or new item of a change is compared with the selection. An add cannot
    /// affect the selection, a replace moves the selection onto the replacement, and a reset clears
    /// it.
    /// </summary>
    private void OnKeyframesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (SelectedKeyframe != null)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems[0] == SelectedKeyframe)
                    {
                        SetCurrentValue(SelectedKeyframeProperty, null);
                    }

                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    if (SelectedKeyframe == e.OldItems[0])
                    {
                        SetCurrentValue(SelectedKeyframeProperty, e.NewItems[0]);
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:
                    SetCurrentValue(SelectedKeyframeProperty, null);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        // Recomputes the mode, hover state and selection before the redraw, so Render sees the
        // updated list.
        OnKeyframesChanged();
        InvalidateVisual();
    }

    private void OnKeyframesChanged()
    {
        UpdatePathIsSingularity();
        UpdateHoverKeyframes();
        // Reruns CoerceSelectedKeyframe, which clears a selection that is no longer in the list.
        CoerceValue(SelectedKeyframeProperty);
    }

    private void UpdatePathIsSingularity()
    {
        // True only when a last keyframe exists and its effective timestamp is zero. An empty list
        // gives null, which is not equal to 0.
        _pathIsSingularity = Keyframes.LastOrDefault()?.EffectiveTimestamp.Ticks == 0;
    }

    /// <summary>
    /// Height is the stroked marker height, shrunk to fit the available height but never enlarged.
    /// Width is twice the scaled marker width. A 24-high marker with 12 available gives scale 0.5.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
    {
        var keyframeBounds = KeyframeGeometry.GetRenderBounds(KeyframeStroke).Size;
        var scale = Math.Min(1, availableSize.Height / keyframeBounds.Height);
        return new Size(keyframeBounds.Width * 2 * scale, keyframeBounds.Height * scale);
    }
    
    protected override Size ArrangeOverride(Size finalSize)
    {
        return base.ArrangeOverride(finalSize);
    }

    public override void Render(DrawingContext context)
    {
        var timelineBounds = new Rect(0, 0, Bounds.Width, Bounds.Height);
        context.DrawRectangle(Background, null, timelineBounds);

        // A default DesiredSize means the control has not been measured yet.
        if (DesiredSize == default || Keyframes.Count == 0)
        {
            return;
        }

        // The last keyframe's Index is used both to clamp the insertion overlay and as the base
        // for the sort keys.
        var lastIndex = Keyframes.Last().Index;
        var timelineScale = PixelsPerMillisecond;
        // The insertion overlay appears only when the command accepts the index right after the
        // target.
        if (_insertKeyframeTarget != null && InsertKeyframeCommand.CanExecute(_insertKeyframeTarget.Index + 1, this))
        {
            var overlayStart = GetMilliseconds(_insertKeyframeTarget) * timelineScale;
            // The end is clamped to the last keyframe. A target that is itself the last keyframe
            // gives zero width, so nothing is drawn.
            var overlayEnd = GetMilliseconds(Keyframes[Math.Min(_insertKeyframeTarget.Index + 1, lastIndex)]) * timelineScale;
            var overlayWidth = overlayEnd - overlayStart;
            if (overlayWidth > 0)
            {
                context.DrawRectangle(KeyframeSelectedStroke.Brush, null, new Rect(overlayStart, 0, overlayWidth, Bounds.Height));
                if (InsertKeyframeGeometry.Bounds != default)
                {
                    var pen = new Pen(KeyframeSelectedFill, 2);
                    var renderBounds = InsertKeyframeGeometry.GetRenderBounds(pen);
                    // The plus is centred on its own stroked bounds and moved by whole pixels to
                    // the overlay centre, which keeps its lines sharp.
                    var origin = new Point(renderBounds.Width / 2 + renderBounds.Left, renderBounds.Height / 2 + renderBounds.Top);
                    var center = overlayStart + overlayWidth / 2;
                    using (var modifier = context.PushTransform(Matrix.CreateTranslation(
                               Math.Round(center - origin.X),
                               Math.Round(timelineBounds.Height / 2 + timelineBounds.Top - origin.Y))))
                    {
                        context.DrawGeometry(null, pen, InsertKeyframeGeometry);
                    }
                }
            }
        }

        // Ordinary keyframes sort by Index, followed by the first keyframe, then the selected one,
        // then the hovered one. GroupBy keeps groups in the order of their first member, so a
        // pixel holding only one of these special keyframes is drawn after the ordinary ones and
        // ends up on top.
        int KeyframeSortKey(VideoPathKeyframe kf)
        {
            if (kf == _hoveredKeyframe)
            {
                return lastIndex + 3;
            }
            else if (kf == SelectedKeyframe)
            {
                return lastIndex + 2;
            }
            else if (kf.Index == 0)
            {
                return lastIndex + 1;
            }
            return kf.Index;
        }

        // Rounds to whole pixels, so keyframes that land on the same pixel form one group and are
        // drawn as a single marker.
        int KeyframePixelOffset(VideoPathKeyframe kf) => (int)Math.Round(GetMilliseconds(kf) * timelineScale);

        void RenderKeyframe(IGrouping<int, VideoPathKeyframe> keyframes)
        {
            var keyframeGeometry = KeyframeGeometry;
            // A group counts as an end of the strip when its first member is the list's first
            // keyframe or its last member is the list's last keyframe.
            var mirror = keyframes.First() == Keyframes.First() || keyframes.Last() == Keyframes.Last();
            var flip = false;
            var clip = true;
            if (mirror && KeyframeCapGeometry != null)
            {
                keyframeGeometry = KeyframeCapGeometry;
                // The cap is rotated 180 degrees around its flat edge everywhere except the start.
                // At x = 0 it points right into the strip, and at full width it points left.
                flip = keyframes.First() != Keyframes.First();
                clip = false;
            }
            // A geometry with empty bounds would give a zero height and an infinite scale, so it
            // is skipped.
            if (keyframeGeometry.Bounds == default)
            {
                return;
            }
            var fill = KeyframeFill;
            var stroke = KeyframeStroke;
            // Selection outranks hover when a group holds both.
            if (keyframes.Contains(SelectedKeyframe))
            {
                fill = KeyframeSelectedFill;
                stroke = KeyframeSelectedStroke;
            }
            else if (keyframes.Contains(_hoveredKeyframe))
            {
                fill = KeyframeHoverFill;
                stroke = KeyframeHoverStroke;
            }
            var renderBounds = keyframeGeometry.GetRenderBounds(stroke);
            // Caps are anchored at the middle of their flat edge and diamonds at their centre. The
            // chosen point is placed at the group's pixel offset and the vertical middle of the
            // strip.
            var origin = mirror && KeyframeCapGeometry != null ?
                new Point(renderBounds.Left, renderBounds.Height / 2 + renderBounds.Top)
                : new Point(renderBounds.Width / 2 + renderBounds.Left, renderBounds.Height / 2 + renderBounds.Top);
            // The marker is stretched to the full strip height. A stroked height of 23 in a
            // 46-high strip gives 2x.
            var scale = timelineBounds.Height / renderBounds.Height;

            // Caps extend inward and are left unclipped. Diamonds are clipped, and the clip is
            // pushed before the transforms and released after them, so pushed states unwind in
            // reverse order.
            var clipModifier = default(DrawingContext.PushedState);
            if (clip)
            {
                clipModifier = context.PushClip(timelineBounds);
            }

            using (var translation = context.PushTransform(Matrix.CreateTranslation(
                       keyframes.Key - origin.X,
                       timelineBounds.Height / 2 + timelineBounds.Top - origin.Y)))
            using (var zoom = context.PushTransform(Matrix.CreateScale(scale, scale).WithTransformOrigin(origin)))
            {
                var flipModifier = default(DrawingContext.PushedState);
                if (flip)
                {
                    flipModifier = context.PushTransform(Matrix.CreateRotation(Matrix.ToRadians(180)).WithTransformOrigin(origin));
                }

                context.DrawGeometry(fill, stroke, keyframeGeometry);
                // Groups of several keyframes get a half-size copy drawn inside the marker. The
                // stroke thickness is doubled so that after halving it matches the outer line.
                if (keyframes.Count() > 1)
                {
                    using (var overlapModifier = context.PushTransform(Matrix.CreateScale(Vector.One / 2).WithTransformOrigin(origin)))
                    {
                        var overlapStroke = new Pen
                        {
                            Brush = stroke.Brush,
                            Thickness = stroke.Thickness * 2,
                            DashStyle = stroke.DashStyle,
                            LineCap = stroke.LineCap,
                            LineJoin = stroke.LineJoin,
                            MiterLimit = stroke.MiterLimit
                        };
                        context.DrawGeometry(fill, overlapStroke, keyframeGeometry);
                    }
                }

                if (flip)
                {
                    flipModifier.Dispose();
                }
            }

            if (clip)
            {
                clipModifier.Dispose();
            }
        }

        foreach (var group in GetVisibleKeyframes().OrderBy(KeyframeSortKey).GroupBy(KeyframePixelOffset))
        {
            RenderKeyframe(group);
        }
    }

    /// <summary>
    /// The filter is lazy, so handlers run while Render enumerates. Every handler receives the same
    /// event args for a keyframe, and All stops at the first rejection, so later handlers never see
    /// a keyframe that was already rejected.
    /// </summary>
    private IEnumerable<VideoPathKeyframe> GetVisibleKeyframes()
    {
        var keyframes = Keyframes.AsEnumerable();
        if (_keyframeFilter != null)
        {
            var filters = _keyframeFilter.GetInvocationList().Cast<EventHandler<KeyframeFilterEventArgs>>().ToArray();
            keyframes = keyframes.Where(kf =>
            {
                var e = new KeyframeFilterEventArgs(kf);
                return filters.All(filter =>
                {
                    filter(this, e);
                    return e.Accept;
                });
            });
        }

        return keyframes;
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        // The position is stored for UpdateHoverKeyframes, which also runs when the list changes
        // without pointer movement.
        _lastMousePosition = e.GetPosition(this);
        base.OnPointerMoved(e);

        UpdateHoverKeyframes();
    }

    /// <summary>
    /// Clears both hover fields first, so a pointer outside the control leaves nothing hovered.
    /// </summary>
    private void UpdateHoverKeyframes()
    {
        var previousHovered = _hoveredKeyframe;
        _hoveredKeyframe = null;
        var previousInsertKeyframeTarget = _insertKeyframeTarget;
        _insertKeyframeTarget = null;
        if (!IsPointerOver)
        {
            return;
        }

        var scale = PixelsPerMillisecond;
        // A zero scale (no keyframes or zero width) falls back to 1 to avoid dividing by zero.
        if (scale.Equals(default(double)))
        {
            scale = 1;
        }

        var timestamp = _lastMousePosition.X / scale;
        var elementScale = Bounds.Height / KeyframeGeometry.GetRenderBounds(KeyframeStroke).Height;
        // Hit tolerance is half the drawn marker width, in milliseconds. A 22-wide marker at
        // element scale 1 with 0.2 px/ms gives 55 ms. A pointer at x 100 means 500 ms, so a
        // keyframe at 540 ms counts as hovered.
        var keyFramePadding = KeyframeGeometry.Bounds.Width * elementScale / scale / 2;
        _hoveredKeyframe = GetKeyframeByBestTimestampMatch(timestamp, keyFramePadding);

        VideoPathKeyframe[] overlappingKeyFrames = null;
        if (_hoveredKeyframe != null)
        {
            int KeyframePixelOffset(VideoPathKeyframe kf) => (int)Math.Round(GetMilliseconds(kf) * scale);

            var hoveredKeyframePixelOffset = KeyframePixelOffset(_hoveredKeyframe);
            // Finds every keyframe sharing the hovered keyframe's rounded pixel. The tooltip
            // reports the first and last of them as 1-based numbers in list order.
            overlappingKeyFrames = Keyframes.Where(kf => KeyframePixelOffset(kf) == hoveredKeyframePixelOffset).ToArray();
        }

        if (overlappingKeyFrames != null && overlappingKeyFrames.Length > 1)
        {
            ToolTip.SetPlacement(this, PlacementMode.Pointer);

            ToolTip.SetTip(this, string.Format(VideoEditor.Keyframe_Overlap_Tooltip, overlappingKeyFrames.First().Index + 1, overlappingKeyFrames.Last().Index + 1));
            ToolTip.SetIsOpen(this, true);
        }
        else
        {
            CancelOverlapTooltip();
        }
        // Away from any marker, and with at least two keyframes, the gap to the right of the last
        // keyframe before the pointer becomes the insertion target. A pointer before the first
        // keyframe gives no target.
        if (_hoveredKeyframe == null && Keyframes.Count > 1)
        {
            _insertKeyframeTarget =
                Keyframes.LastOrDefault(kf => GetMilliseconds(kf) < timestamp);
        }

        // Redraws only when the hover or the insertion target actually changed.
        if (previousInsertKeyframeTarget != _insertKeyframeTarget
            || previousHovered != _hoveredKeyframe)
        {
            InvalidateVisual();
        }
    }

    private VideoPathKeyframe GetKeyframeByBestTimestampMatch(double timestamp, double keyFramePadding)
    {
        // Picks the nearest keyframe, but only if it lies strictly within the padding.
        return Keyframes.Select(kf => new
                                {
                                    kf,
                                    distance = Math.Abs(GetMilliseconds(kf) - timestamp)
                                })
                        .OrderBy(a => a.distance)
                        .FirstOrDefault(a => a.distance < keyFramePadding)
                        ?.kf;
    }

    /// <summary>
    /// An insertion target takes priority. Otherwise the hovered keyframe is selected, and clicking
    /// empty space clears the selection.
    /// </summary>
    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        if (_insertKeyframeTarget != null)
        {
            InsertKeyframeCommand.Execute(_insertKeyframeTarget.Index + 1, this);
        }
        else
        {
            SetCurrentValue(SelectedKeyframeProperty, _hoveredKeyframe);
        }

        base.OnPointerPressed(e);
    }

    /// <summary>
    /// Clears hover state and the tooltip so no highlight or overlay remains after the pointer
    /// leaves.
    /// </summary>
    protected override void OnPointerExited(PointerEventArgs e)
    {
        _hoveredKeyframe = null;
        _insertKeyframeTarget = null;
        CancelOverlapTooltip();
        
        InvalidateVisual();
    }

    private void CancelOverlapTooltip()
    {
        // timeline is not a overlay control, so this is how we make sure it goes away when exiting the control
        ToolTip.SetIsOpen(this, false);
    }

    /// <summary>
    /// Index mode returns the keyframe index in place of milliseconds, and all positioning and hit
    /// tests go through this method.
    /// </summary>
    private double GetMilliseconds(VideoPathKeyframe kf)
    {
        return _pathIsSingularity ? kf.Index : kf.EffectiveTimestamp.TotalMilliseconds;
    }
}
