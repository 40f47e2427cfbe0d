/*
 * Chart controls drawn from plain values. ArchSegment fills one ring slice, computed from radius
 * fractions and angles. DonutControl lays out its DonutItem children as consecutive slices in
 * proportion to their values; it does this again whenever its children change or an item's Value
 * changes, and it keeps the hole content within the inner circle. HorizontalStackedBarChart
 * rebuilds its whole grid of labelled two-part bars and tick labels whenever its items, brushes or
 * empty flag change. The legend types only carry properties for styles and templates to use.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Metadata;

namespace Eltador.AvaloniaTheme;

/// <summary>
/// A ring segment: the part of a ring between <see cref="InnerRadius"/> and <see cref="OuterRadius"/>
/// (fractions of half the control's size) from <see cref="StartAngle"/> over <see cref="SweepAngle"/> degrees.
/// </summary>
public class ArchSegment : Control
{
    /// <summary>
    /// A fraction of half the smaller side. On a 100×80 control, half is 40, so the default inner
    /// radius is 28.
    /// </summary>
    public static readonly StyledProperty<double> InnerRadiusProperty =
        AvaloniaProperty.Register<ArchSegment, double>(nameof(InnerRadius), 0.7);

    public static readonly StyledProperty<double> OuterRadiusProperty =
        AvaloniaProperty.Register<ArchSegment, double>(nameof(OuterRadius), 1.0);

    public static readonly StyledProperty<double> StartAngleProperty =
        AvaloniaProperty.Register<ArchSegment, double>(nameof(StartAngle));

    /// <summary>
    /// The default of 360 means a full ring, which Render clamps to just under a full turn.
    /// </summary>
    public static readonly StyledProperty<double> SweepAngleProperty =
        AvaloniaProperty.Register<ArchSegment, double>(nameof(SweepAngle), 360);

    /// <summary>The shapes' fill, so themes written for shapes (<c>Shape.FillProperty</c>) fill a segment too.</summary>
    public static readonly StyledProperty<IBrush?> FillProperty = Shape.FillProperty.AddOwner<ArchSegment>();

    static ArchSegment()
    {
        // A change to any of these properties invalidates the visual, so Render runs again with
        // the new values.
        AffectsRender<ArchSegment>(InnerRadiusProperty, OuterRadiusProperty, StartAngleProperty, SweepAngleProperty, FillProperty);
    }

    public double InnerRadius { get => GetValue(InnerRadiusProperty); set => SetValue(InnerRadiusProperty, value); }

    public double OuterRadius { get => GetValue(OuterRadiusProperty); set => SetValue(OuterRadiusProperty, value); }

    public double StartAngle { get => GetValue(StartAngleProperty); set => SetValue(StartAngleProperty, value); }

    public double SweepAngle { get => GetValue(SweepAngleProperty); set => SetValue(SweepAngleProperty, value); }

    public IBrush? Fill { get => GetValue(FillProperty); set => SetValue(FillProperty, value); }

    public override void Render(DrawingContext context)
    {
        // An arc that ends at its own start point would draw nothing, so a full turn is kept just
        // short of 360. Negative sweeps clamp to 0 and draw nothing, as does a missing Fill.
        var sweep = Math.Clamp(SweepAngle, 0, 359.999);
        if (sweep <= 0 || Fill is null)
        {
            return;
        }

        var center = new Point(Bounds.Width / 2, Bounds.Height / 2);
        // The smaller side is used so the ring stays circular when the bounds are not square. For
        // a 200×100 control, half is 50, the outer radius is 50 and the default inner radius is
        // 35.
        var half = Math.Min(Bounds.Width, Bounds.Height) / 2;
        var outer = half * OuterRadius;
        var inner = half * InnerRadius;
        var geometry = new StreamGeometry();
        using (var g = geometry.Open())
        {
            // Without the large-arc flag, a sweep over 180 degrees would take the shorter way
            // between the same two end points.
            var large = sweep > 180;
            // The outline runs clockwise along the outer arc, then in to the inner radius, then
            // back counterclockwise along the inner arc. Closing the figure joins it to the start,
            // so one filled shape covers the slice.
            g.BeginFigure(PointAt(center, outer, StartAngle), true);
            g.ArcTo(PointAt(center, outer, StartAngle + sweep), new Size(outer, outer), 0, large, SweepDirection.Clockwise);
            g.LineTo(PointAt(center, inner, StartAngle + sweep));
            g.ArcTo(PointAt(center, inner, StartAngle), new Size(inner, inner), 0, large, SweepDirection.CounterClockwise);
            g.EndFigure(true);
        }

        // Only the fill is drawn; there is no outline pen.
        context.DrawGeometry(Fill, null, geometry);
    }

    private static Point PointAt(Point center, double radius, double degrees)
    {
        // Subtracting 90 puts 0 degrees at the top. Because y grows downward, larger angles move
        // clockwise: 90 degrees gives radians 0, which is the point directly right of the centre.
        var radians = (degrees - 90) * Math.PI / 180;
        return new Point(center.X + radius * Math.Cos(radians), center.Y + radius * Math.Sin(radians));
    }
}

/// <summary>One value of a <see cref="DonutControl"/>; its sweep is its share of the total.</summary>
public class DonutItem : ArchSegment
{
    public static readonly StyledProperty<double> ValueProperty =
        AvaloniaProperty.Register<DonutItem, double>(nameof(Value));

    static DonutItem()
    {
        // Only a DonutItem inside a DonutControl triggers layout here. A change to one value
        // changes every sibling's share, so the whole set is arranged again.
        ValueProperty.Changed.AddClassHandler<DonutItem>((item, _) => (item.Parent as DonutControl)?.Arrange());
    }

    public double Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
}

/// <summary>A donut chart of its <see cref="DonutItem"/>s, with content in the hole.</summary>
public class DonutControl : Panel
{
    public static readonly StyledProperty<object?> HoleContentProperty =
        AvaloniaProperty.Register<DonutControl, object?>(nameof(HoleContent));

    public static readonly StyledProperty<Avalonia.Controls.Templates.IDataTemplate?> HoleContentTemplateProperty =
        AvaloniaProperty.Register<DonutControl, Avalonia.Controls.Templates.IDataTemplate?>(nameof(HoleContentTemplate));

    /// <summary>
    /// The hole presenter is added as the panel's first child and sits centred above the slices.
    /// </summary>
    private readonly ContentPresenter _hole = new() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

    public DonutControl()
    {
        Children.Add(_hole);
        // Adding or removing a child changes the total and the order of the slices, so the layout
        // is recomputed.
        Children.CollectionChanged += (_, _) => Arrange();

        // The hole's content stays inside the hole: within the square the inner circle holds.
        SizeChanged += (_, e) =>
        {
            // The smallest InnerRadius among the segment children is used, or 0.7 when there are
            // none. The inner circle's diameter is the smaller side times that fraction, and the
            // square that fits inside it has that diameter divided by √2. For a 200×200 panel at
            // 0.7 the diameter is 140, so the hole content is at most about 99 wide.
            var inner = Children.OfType<ArchSegment>().Select(i => i.InnerRadius).DefaultIfEmpty(0.7).Min();
            _hole.MaxWidth = _hole.MaxHeight = Math.Min(e.NewSize.Width, e.NewSize.Height) * inner / Math.Sqrt(2);
        };
        // These bindings forward later changes of HoleContent and HoleContentTemplate to the
        // presenter.
        _hole.Bind(ContentPresenter.ContentProperty, this.GetObservable(HoleContentProperty));
        _hole.Bind(ContentPresenter.ContentTemplateProperty, this.GetObservable(HoleContentTemplateProperty));
    }

    public object? HoleContent { get => GetValue(HoleContentProperty); set => SetValue(HoleContentProperty, value); }

    public Avalonia.Controls.Templates.IDataTemplate? HoleContentTemplate { get => GetValue(HoleContentTemplateProperty); set => SetValue(HoleContentTemplateProperty, value); }

    /// <summary>Gives each visible item its start and sweep from the values.</summary>
    internal void Arrange()
    {
        // Hidden items are left out of both the total and the layout, and negative values count as
        // 0. For values 1 and 3 the total is 4, so the first slice starts at 0 with a sweep of 90
        // and the second starts at 90 with a sweep of 270. A total of 0 gives every sweep 0, and
        // nothing is drawn.
        var items = Children.OfType<DonutItem>().Where(i => i.IsVisible).ToList();
        var total = items.Sum(i => Math.Max(0, i.Value));
        var angle = 0.0;
        foreach (var item in items)
        {
            item.StartAngle = angle;
            item.SweepAngle = total > 0 ? 360 * Math.Max(0, item.Value) / total : 0;
            angle += item.SweepAngle;
        }
    }
}

/// <summary>One entry of a legend: a colour swatch and a text.</summary>
public class LegendItem : ContentControl
{
    public static readonly StyledProperty<IBrush?> ColorProperty =
        AvaloniaProperty.Register<LegendItem, IBrush?>(nameof(Color));

    public static readonly StyledProperty<string?> TextProperty =
        AvaloniaProperty.Register<LegendItem, string?>(nameof(Text));

    public static readonly StyledProperty<object?> LegendForProperty =
        AvaloniaProperty.Register<LegendItem, object?>(nameof(LegendFor));

    public IBrush? Color { get => GetValue(ColorProperty); set => SetValue(ColorProperty, value); }

    public string? Text { get => GetValue(TextProperty); set => SetValue(TextProperty, value); }

    /// <summary>The chart part this entry explains.</summary>
    public object? LegendFor { get => GetValue(LegendForProperty); set => SetValue(LegendForProperty, value); }
}

/// <summary>A row of legend entries for a chart.</summary>
public class LegendControl : StackPanel
{
    public static readonly StyledProperty<object?> LegendForProperty =
        AvaloniaProperty.Register<LegendControl, object?>(nameof(LegendFor));

    public LegendControl()
    {
        Orientation = Orientation.Horizontal;
        Spacing = 12;
    }

    public object? LegendFor { get => GetValue(LegendForProperty); set => SetValue(LegendForProperty, value); }
}

/// <summary>A labelled value of a bar chart (a bar, or a tick of an axis).</summary>
public class BarChartItem
{
    public string? Label { get; set; }

    public double Value { get; set; }
}

/// <summary>
/// Horizontal bars, one per <see cref="YAxis"/> item: its value (0–100) in the pass brush and the
/// rest in the fail brush, with the <see cref="XAxis"/> ticks below.
/// </summary>
public class HorizontalStackedBarChart : Border
{
    public static readonly StyledProperty<IEnumerable<BarChartItem>?> YAxisProperty =
        AvaloniaProperty.Register<HorizontalStackedBarChart, IEnumerable<BarChartItem>?>(nameof(YAxis));

    public static readonly StyledProperty<IBrush?> PassBrushProperty =
        AvaloniaProperty.Register<HorizontalStackedBarChart, IBrush?>(nameof(PassBrush), Brushes.Green);

    public static readonly StyledProperty<IBrush?> FailBrushProperty =
        AvaloniaProperty.Register<HorizontalStackedBarChart, IBrush?>(nameof(FailBrush), Brushes.Red);

    /// <summary>
    /// When set, each bar is drawn as one gray fail part, whatever its value.
    /// </summary>
    public static readonly StyledProperty<bool> IsEmptyProperty =
        AvaloniaProperty.Register<HorizontalStackedBarChart, bool>(nameof(IsEmpty));

    static HorizontalStackedBarChart()
    {
        // The collection-change subscription moves from the old collection to the new one, so
        // items added or removed in place also rebuild the chart. The rebuild then runs for the
        // new collection itself.
        YAxisProperty.Changed.AddClassHandler<HorizontalStackedBarChart>((chart, e) =>
        {
            if (e.OldValue is System.Collections.Specialized.INotifyCollectionChanged old)
            {
                old.CollectionChanged -= chart.OnItemsChanged;
            }

            if (e.NewValue is System.Collections.Specialized.INotifyCollectionChanged items)
            {
                items.CollectionChanged += chart.OnItemsChanged;
            }

            chart.Rebuild();
        });
        PassBrushProperty.Changed.AddClassHandler<HorizontalStackedBarChart>((chart, _) => chart.Rebuild());
        FailBrushProperty.Changed.AddClassHandler<HorizontalStackedBarChart>((chart, _) => chart.Rebuild());
        IsEmptyProperty.Changed.AddClassHandler<HorizontalStackedBarChart>((chart, _) => chart.Rebuild());
    }

    public HorizontalStackedBarChart()
    {
        // XAxis is one fixed list for the control's lifetime, so this single subscription covers
        // all its edits.
        XAxis.CollectionChanged += OnItemsChanged;
    }

    public AvaloniaList<BarChartItem> XAxis { get; } = new();

    public IEnumerable<BarChartItem>? YAxis { get => GetValue(YAxisProperty); set => SetValue(YAxisProperty, value); }

    public IBrush? PassBrush { get => GetValue(PassBrushProperty); set => SetValue(PassBrushProperty, value); }

    public IBrush? FailBrush { get => GetValue(FailBrushProperty); set => SetValue(FailBrushProperty, value); }

    public bool IsEmpty { get => GetValue(IsEmptyProperty); set => SetValue(IsEmptyProperty, value); }

    private void OnItemsChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => Rebuild();

    private void Rebuild()
    {
        // Each rebuild replaces the whole grid. Column 0 sizes to the labels, and column 1 takes
        // the rest for the bars and ticks.
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*"), RowSpacing = 4, ColumnSpacing = 8 };
        var row = 0;
        foreach (var item in YAxis ?? Enumerable.Empty<BarChartItem>())
        {
            grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            var label = new TextBlock { Text = item.Label, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetRow(label, row);
            grid.Children.Add(label);

            // Values are clamped to 0–100, so 130 draws a full pass bar. With IsEmpty the pass
            // part gets weight 0.
            var pass = IsEmpty ? 0 : Math.Clamp(item.Value, 0, 100);
            // The two star columns split the bar in proportion: a value of 75 gives "75*,25*",
            // which is three quarters pass. The invariant culture writes a value such as 62.5 with
            // a dot whatever the current culture.
            var bar = new Grid { Height = 12, ColumnDefinitions = new ColumnDefinitions($"{pass.ToString(System.Globalization.CultureInfo.InvariantCulture)}*,{(100 - pass).ToString(System.Globalization.CultureInfo.InvariantCulture)}*") };
            var passPart = new Rectangle { Fill = PassBrush };
            var failPart = new Rectangle { Fill = IsEmpty ? Brushes.Gray : FailBrush };
            Grid.SetColumn(failPart, 1);
            bar.Children.Add(passPart);
            bar.Children.Add(failPart);
            Grid.SetRow(bar, row);
            Grid.SetColumn(bar, 1);
            grid.Children.Add(bar);
            row++;
        }

        // The tick row is added only when there are ticks, below the last bar and in the bar
        // column.
        if (XAxis.Count > 0)
        {
            grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            var ticks = new Grid();
            foreach (var tick in XAxis)
            {
                // Every label shares one cell; the tick's value is kept in Tag so the size handler
                // can place the label.
                ticks.Children.Add(new TextBlock { Text = tick.Label, HorizontalAlignment = HorizontalAlignment.Left, Tag = tick.Value });
            }

            // Each tick label starts at its value's share of the bar width.
            ticks.SizeChanged += (_, e) =>
            {
                foreach (var label in ticks.Children.OfType<TextBlock>())
                {
                    // The left margin is share × (row width − label width), so 0 sits at the left
                    // edge and 100 ends at the right edge. In a 300-wide row, a 20-wide label at
                    // 50 gets a margin of 140 and is centred at 150.
                    var share = Math.Clamp((double)label.Tag! / 100, 0, 1);
                    label.Margin = new Thickness(Math.Max(0, share * e.NewSize.Width - label.Bounds.Width * share), 0, 0, 0);
                }
            };

            Grid.SetRow(ticks, row);
            Grid.SetColumn(ticks, 1);
            grid.Children.Add(ticks);
        }

        // Setting Child swaps out the previous grid with its rows and handlers.
        Child = grid;
    }
}
