/*
 * Avalonia user control that exposes two boolean styled properties, both true by default; its
 * constructor loads the control's markup.
 */
using Avalonia;
using Avalonia.Controls;

namespace Eltador.Views.BuildingPerformance;

public partial class FloorView : UserControl
{
    /// <summary>
    /// As a styled property, the value can come from styles, bindings or markup and stays true
    /// until something sets it false.
    /// </summary>
    public static readonly StyledProperty<bool> IsAreaVisibleProperty =
        AvaloniaProperty.Register<FloorView, bool>(nameof(IsAreaVisible), defaultValue: true);

    public bool IsAreaVisible
    {
        get => GetValue(IsAreaVisibleProperty);
        set => SetValue(IsAreaVisibleProperty, value);
    }

    public static readonly StyledProperty<bool> IsStatusVisibleProperty =
        AvaloniaProperty.Register<FloorView, bool>(nameof(IsStatusVisible), defaultValue: true);

    public bool IsStatusVisible
    {
        get => GetValue(IsStatusVisibleProperty);
        set => SetValue(IsStatusVisibleProperty, value);
    }

    public FloorView()
    {
        // Loads the control's markup.
        InitializeComponent();
    }
}
