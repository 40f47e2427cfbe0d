using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;

namespace Eltador.AvaloniaTheme;

/// <summary>The slider's tick and alignment properties its templates bind (as a slider's).</summary>
public partial class InputSlider
{
    public static readonly StyledProperty<double> TickFrequencyProperty =
        Slider.TickFrequencyProperty.AddOwner<InputSlider>();

    public static readonly StyledProperty<bool> IsSnapToTickEnabledProperty =
        Slider.IsSnapToTickEnabledProperty.AddOwner<InputSlider>();

    public static readonly StyledProperty<VerticalAlignment> VerticalContentAlignmentProperty =
        ContentControl.VerticalContentAlignmentProperty.AddOwner<InputSlider>();

    public double TickFrequency
    {
        get => GetValue(TickFrequencyProperty);
        set => SetValue(TickFrequencyProperty, value);
    }

    public bool IsSnapToTickEnabled
    {
        get => GetValue(IsSnapToTickEnabledProperty);
        set => SetValue(IsSnapToTickEnabledProperty, value);
    }

    public VerticalAlignment VerticalContentAlignment
    {
        get => GetValue(VerticalContentAlignmentProperty);
        set => SetValue(VerticalContentAlignmentProperty, value);
    }
}
