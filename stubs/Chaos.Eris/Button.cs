/*
 * Stand-in for Chaos.Eris.Avalonia's Button (the house design system is not to be had here): a
 * Fluent button with an icon beside its content, a size and a role. The four properties are also
 * attached properties, so other buttons (a ToggleButton) can carry them.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Styling;

namespace Chaos.Eris.Avalonia;

public class Button : global::Avalonia.Controls.Button
{
    public static readonly AttachedProperty<object?> IconProperty =
        AvaloniaProperty.RegisterAttached<Button, Control, object?>("Icon");

    public static readonly AttachedProperty<ButtonSize> SizeProperty =
        AvaloniaProperty.RegisterAttached<Button, Control, ButtonSize>("Size");

    public static readonly AttachedProperty<ButtonRole> RoleProperty =
        AvaloniaProperty.RegisterAttached<Button, Control, ButtonRole>("Role");

    public static readonly AttachedProperty<IconAlignment> IconAlignmentProperty =
        AvaloniaProperty.RegisterAttached<Button, Control, IconAlignment>("IconAlignment");

    /// <summary>
    /// The control the template shows for Icon: an ErisIcon for an icon theme, or the control itself.
    /// </summary>
    public static readonly DirectProperty<Button, Control?> IconContentProperty =
        AvaloniaProperty.RegisterDirect<Button, Control?>(nameof(IconContent), b => b.IconContent);

    private Control? _iconContent;

    public object? Icon
    {
        get => GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public ButtonSize Size
    {
        get => GetValue(SizeProperty);
        set => SetValue(SizeProperty, value);
    }

    public ButtonRole Role
    {
        get => GetValue(RoleProperty);
        set => SetValue(RoleProperty, value);
    }

    public IconAlignment IconAlignment
    {
        get => GetValue(IconAlignmentProperty);
        set => SetValue(IconAlignmentProperty, value);
    }

    public Control? IconContent
    {
        get => _iconContent;
        private set => SetAndRaise(IconContentProperty, ref _iconContent, value);
    }

    public static object? GetIcon(Control control) => control.GetValue(IconProperty);
    public static void SetIcon(Control control, object? value) => control.SetValue(IconProperty, value);
    public static ButtonSize GetSize(Control control) => control.GetValue(SizeProperty);
    public static void SetSize(Control control, ButtonSize value) => control.SetValue(SizeProperty, value);
    public static ButtonRole GetRole(Control control) => control.GetValue(RoleProperty);
    public static void SetRole(Control control, ButtonRole value) => control.SetValue(RoleProperty, value);
    public static IconAlignment GetIconAlignment(Control control) => control.GetValue(IconAlignmentProperty);
    public static void SetIconAlignment(Control control, IconAlignment value) => control.SetValue(IconAlignmentProperty, value);

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == IconProperty)
            IconContent = change.NewValue switch
            {
                ControlTheme theme => new ErisIcon { Theme = theme },
                Control control => control,
                _ => null
            };
    }
}

/// <summary>
/// An icon: its ControlTheme (from ErisIconExtension or IconKeys) draws it.
/// </summary>
public class ErisIcon : global::Avalonia.Controls.Primitives.TemplatedControl
{
}

/// <summary>
/// Carries the attached size of a progress bar.
/// </summary>
public sealed class ProgressBar
{
    public static readonly AttachedProperty<ProgressBarSize> SizeProperty =
        AvaloniaProperty.RegisterAttached<ProgressBar, global::Avalonia.Controls.ProgressBar, ProgressBarSize>("Size");

    private ProgressBar()
    {
    }

    public static ProgressBarSize GetSize(global::Avalonia.Controls.ProgressBar control) => control.GetValue(SizeProperty);
    public static void SetSize(global::Avalonia.Controls.ProgressBar control, ProgressBarSize value) => control.SetValue(SizeProperty, value);
}
