/*
 * A user control that ties a color picker to a two-way binding on the data context's ActiveValue
 * and converts between Avalonia Color, SKColor, vec3 and vec4. Loading, Reset and a DataContext
 * change each tear down first and then set up again, while unloading only tears down. When the
 * picker is in flyout mode, closing the flyout copies the picker's color into DelayedValue.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Media;
using GlmSharp;
using SkiaSharp;

namespace Eltador.Views.Settings;

public partial class ColorPicker : UserControl
{
    /// <summary>
    /// DelayedValue binds two-way by default, so the assignment in Flyout_Closed flows back to
    /// whatever a parent bound it to.
    /// </summary>
    public static readonly StyledProperty<Color> DelayedValueProperty =
        AvaloniaProperty.Register<ColorPicker, Color>(nameof(DelayedValue), default(Color),
            defaultBindingMode: BindingMode.TwoWay
        );

    /// <summary>
    /// A single stateless converter instance is shared by every ColorPicker.
    /// </summary>
    private static readonly IValueConverter ColorConverter = new ColorStructConverter();

    public Color DelayedValue
    {
        get => GetValue(DelayedValueProperty);
        set => SetValue(DelayedValueProperty, value);
    }

    public ColorPicker()
    {
        InitializeComponent();
    }

    public void Reset()
    {
        TeardownColorPicker();
        SetupColorPicker();
    }

    /// <summary>
    /// Tearing down before setup keeps a repeated load from stacking a second binding or Closed
    /// handler.
    /// </summary>
    protected override void OnLoaded(RoutedEventArgs e)
    {
        TeardownColorPicker();
        base.OnLoaded(e);
        SetupColorPicker();
    }

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        TeardownColorPicker();
        base.OnUnloaded(e);
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        TeardownColorPicker();
        base.OnDataContextChanged(e);
        SetupColorPicker();
    }

    /// <summary>
    /// Disposes the current binding, then either clears DelayedValue and unhooks the flyout
    /// handler, or clears the picker's Color, depending on ChangeValueOnClose and whether a flyout
    /// exists.
    /// </summary>
    private void TeardownColorPicker()
    {
        _currentBinding?.Dispose();
        if (ChangeValueOnClose && _colorFlyout != null)
        {
            ClearValue(DelayedValueProperty);
            _colorFlyout.Closed -= Flyout_Closed;
        }
        else
        {
            Picker.ClearValue(ColorView.ColorProperty);
        }
    }


    private void Flyout_Closed(object sender, EventArgs e)
    {
        DelayedValue = Picker.Color;
    }

    private class ColorStructConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Float channels are scaled by 255 and truncated, so r = 0.5 becomes 127; types not
            // listed here yield UnsetValue.
            return value switch
            {
                Color color => color,
                SKColor skColor => new Color(skColor.Alpha, skColor.Red, skColor.Green, skColor.Blue),
                vec3 color3 => new Color(255, (byte)(255 * color3.r), (byte)(255 * color3.g), (byte)(255 * color3.b)),
                vec4 color4 => new Color((byte)(255 * color4.a), (byte)(255 * color4.r), (byte)(255 * color4.g),
                    (byte)(255 * color4.b)),
                _ => AvaloniaProperty.UnsetValue
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value == null) return AvaloniaProperty.UnsetValue;

            var color = (Color)value;
            // BindActiveValue passes TargetType as the parameter, so the parameter decides which
            // type is written back to ActiveValue.
            var parameterType = parameter as Type;
            if (parameterType != null) targetType = parameterType;

            if (targetType == typeof(Color)) return color;
            if (targetType == typeof(SKColor)) return new SKColor(color.R, color.G, color.B, color.A);
            // Dividing by 255 maps channels back into 0 to 1, so 127 returns as about 0.498 and
            // not exactly 0.5.
            if (targetType == typeof(vec3)) return new vec3(color.R, color.G, color.B) / 255;
            if (targetType == typeof(vec4)) return new vec4(color.R, color.G, color.B, color.A) / 255;

            return AvaloniaProperty.UnsetValue;
        }
    }

    private void BindActiveValue(AvaloniaObject visual, AvaloniaProperty property)
    {
        // With no DataContext nothing is bound, and _currentBinding keeps the binding that
        // teardown already disposed.
        if (DataContext == null) return;

        var binding = new Binding("ActiveValue", BindingMode.TwoWay)
        {
            Source = DataContext,
            Converter = ColorConverter,
            ConverterParameter = TargetType,
            Delay = BindingDelay
        };

        // The returned disposable is kept so that TeardownColorPicker can detach this binding.
        _currentBinding = visual.Bind(property, binding);
    }
}
