using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace Eltador.AvaloniaTheme;

/// <summary>A flat button showing an icon (its content).</summary>
public class ClickableIcon : Button
{
    protected override Type StyleKeyOverride => typeof(ClickableIcon);
}

/// <summary>A flat toggle button showing an icon; its own style key, so the views' styles for it apply (its theme is the clickable icon's).</summary>
public class ClickableToggleIcon : ToggleButton
{
}

/// <summary>A flat button showing an image; trial and expired states are style hooks.</summary>
public class ClickableImage : Button
{
    public static readonly StyledProperty<bool> IsTrialProperty =
        AvaloniaProperty.Register<ClickableImage, bool>(nameof(IsTrial));

    public static readonly StyledProperty<bool> LicenseExpiredProperty =
        AvaloniaProperty.Register<ClickableImage, bool>(nameof(LicenseExpired));

    protected override Type StyleKeyOverride => typeof(ClickableIcon);

    public bool IsTrial
    {
        get => GetValue(IsTrialProperty);
        set => SetValue(IsTrialProperty, value);
    }

    public bool LicenseExpired
    {
        get => GetValue(LicenseExpiredProperty);
        set => SetValue(LicenseExpiredProperty, value);
    }
}

/// <summary>An icon drawn with a stroke brush and a fill brush.</summary>
public class EltadorColorIcon : EltadorIcon
{
    public static readonly StyledProperty<IBrush?> BrushProperty =
        AvaloniaProperty.Register<EltadorColorIcon, IBrush?>(nameof(Brush));

    public static readonly StyledProperty<IBrush?> FillBrushProperty =
        AvaloniaProperty.Register<EltadorColorIcon, IBrush?>(nameof(FillBrush));

    static EltadorColorIcon()
    {
        BrushProperty.Changed.AddClassHandler<EltadorColorIcon>((icon, e) => icon.Foreground = e.NewValue as IBrush);
    }

    protected override Type StyleKeyOverride => typeof(EltadorIcon);

    public IBrush? Brush
    {
        get => GetValue(BrushProperty);
        set => SetValue(BrushProperty, value);
    }

    public IBrush? FillBrush
    {
        get => GetValue(FillBrushProperty);
        set => SetValue(FillBrushProperty, value);
    }
}

/// <summary>An expandable section; its own style key, so themes made for it apply (its default theme is the expander's).</summary>
public class Disclosure : Expander
{
}

/// <summary>A tab of a tab strip bound to a hotkey; when disabled it shows <see cref="DisabledTooltip"/>.</summary>
public class HotkeyTabStripItem : TabStripItem
{
    public static readonly StyledProperty<object?> DisabledTooltipProperty =
        AvaloniaProperty.Register<HotkeyTabStripItem, object?>(nameof(DisabledTooltip));

    static HotkeyTabStripItem()
    {
        IsEnabledProperty.Changed.AddClassHandler<HotkeyTabStripItem>((item, _) => item.UpdateTip());
        DisabledTooltipProperty.Changed.AddClassHandler<HotkeyTabStripItem>((item, _) => item.UpdateTip());
    }

    protected override Type StyleKeyOverride => typeof(TabStripItem);

    public object? DisabledTooltip
    {
        get => GetValue(DisabledTooltipProperty);
        set => SetValue(DisabledTooltipProperty, value);
    }

    private void UpdateTip()
    {
        if (!IsEnabled && DisabledTooltip is not null)
        {
            ToolTip.SetTip(this, DisabledTooltip);
            ToolTip.SetShowOnDisabled(this, true);
        }
    }
}
