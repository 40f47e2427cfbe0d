/*
 * Lays children out in a row from left to right with Spacing between them. A Separator child, bare
 * or as the Content of a ContentControl, takes no room; instead it moves every later child so that
 * the group ends at the right edge. Measuring skips separators, and arranging reuses the
 * DesiredSize values that measuring left behind.
 */
namespace Chaos.NotificationManager;

using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;

/// <summary>
/// A panel that adds just a bit more layout control, so we can make one item hug the left, one hug the right, and
/// keep them separated.
/// </summary>
internal class SeparatedItemsPanel : Panel
{
    public static readonly StyledProperty<double> SpacingProperty =
        StackPanel.SpacingProperty.AddOwner<SeparatedItemsPanel>();
    public double Spacing => GetValue(SpacingProperty);

    protected override Size MeasureOverride(Size availableSize)
    {
        var width = 0.0;
        var height = 0.0;

        // determine the combined width of all normal items
        foreach (var visual in VisualChildren)
            if (visual is Layoutable layoutable && visual is not Separator and not (ContentControl { Content: Separator }))
            {
                // Each child is offered only the width left after the earlier children and their
                // spacing, so later items get less room.
                layoutable.Measure(new Size(availableSize.Width - width, availableSize.Height));
                width += layoutable.DesiredSize.Width + Spacing;
                height = Math.Max(height, layoutable.DesiredSize.Height);
            }

        // Removes the spacing added after the last item; e.g. items 40 and 60 wide with Spacing 8
        // give 40+8+60+8-8 = 108.
        if (width > 0)
            width -= Spacing;

        // Claims the full offered width when it is finite, so the right-hand group can reach the
        // edge; the summed width is used only when the width is unbounded.
        return new Size(double.IsFinite(availableSize.Width) ? availableSize.Width : width, height);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var x = 0.0;

        for (var index = 0; index < VisualChildren.Count; index++)
            if (VisualChildren[index] is Layoutable layoutable)
            {
                if (layoutable is Separator or ContentControl { Content: Separator })
                {
                    // items after the separator hug the right
                    var width = 0.0;
                    // Sums the desired widths of all later children and the spacing between them; e.g. a
                    // final width of 300 with later children 50 and 70 wide and no Spacing starts them at x = 180.
                    for (var laterIndex = index + 1; laterIndex < VisualChildren.Count; laterIndex++)
                        if (VisualChildren[laterIndex] is Layoutable laterChild)
                            width += laterChild.DesiredSize.Width + Spacing;

                    x = finalSize.Width - width + (width > 0 ? Spacing : 0);
                }
                else
                {
                    layoutable.Arrange(new Rect(x, 0, layoutable.DesiredSize.Width, layoutable.DesiredSize.Height));
                    x += layoutable.DesiredSize.Width + Spacing;
                }
            }

        return finalSize;
    }

    public SeparatedItemsPanel() { }
}
