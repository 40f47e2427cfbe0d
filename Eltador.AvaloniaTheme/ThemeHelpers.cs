using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Styling;

namespace Eltador.AvaloniaTheme;

/// <summary>The screen a point (in screen pixels) lies on.</summary>
public static class ScreenHelper
{
    /// <summary>The screen whose bounds hold <paramref name="point"/>; else the primary one, else the first.</summary>
    public static Screen? ScreenFromPoint(PixelPoint point, IReadOnlyList<Screen> screens) =>
        screens.FirstOrDefault(screen => screen.Bounds.Contains(point))
        ?? screens.FirstOrDefault(screen => screen.IsPrimary)
        ?? screens.FirstOrDefault();
}

/// <summary>System sounds: the alert is the terminal bell where there is no sound service.</summary>
public static class SystemSounds
{
    public static void PlayAlert()
    {
        if (!Console.IsOutputRedirected)
        {
            Console.Write('\a');
        }
    }
}

/// <summary><c>{theme:DropShadowEffect}</c>: the theme's shadow under popups and cards.</summary>
public class DropShadowEffectExtension : MarkupExtension
{
    public override object ProvideValue(IServiceProvider serviceProvider) =>
        new DropShadowEffect { BlurRadius = 8, OffsetX = 0, OffsetY = 2, Opacity = 0.3, Color = Colors.Black };
}

/// <summary><c>{theme:Spacing}</c>: the theme's standard gap between elements.</summary>
public class SpacingExtension : MarkupExtension
{
    public static readonly Thickness Default = new(8);

    public override object ProvideValue(IServiceProvider serviceProvider) => Default;
}

/// <summary><c>{theme:DynamicResourceExt Key}</c>: a dynamic resource whose key is a plain string.</summary>
public class DynamicResourceExtExtension : MarkupExtension
{
    public DynamicResourceExtExtension(string key)
    {
        Key = key;
    }

    public string Key { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider) => new DynamicResourceExtension(Key).ProvideValue(serviceProvider);
}

/// <summary><c>{theme:CheckMarkIconData}</c>: the geometry of the check-mark icon.</summary>
public class CheckMarkIconDataExtension : MarkupExtension
{
    public override object ProvideValue(IServiceProvider serviceProvider) => StreamGeometry.Parse("M1,5 L4,8 L9,2");
}

/// <summary><c>{theme:EltadorOutlineIcon Key}</c>: the icon of that key drawn as an outline.</summary>
public class EltadorOutlineIconExtension : EltadorIconExtension
{
    public EltadorOutlineIconExtension(string key) : base(key)
    {
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var icon = (EltadorIcon)base.ProvideValue(serviceProvider);
        icon.Classes.Add("Outline");
        return icon;
    }
}

/// <summary>
/// <c>theme:DynamicTheme.Key="{Binding …}"</c>: sets the element's control theme to the resource
/// with the bound key, and follows the key.
/// </summary>
public static class DynamicTheme
{
    public static readonly AttachedProperty<object?> KeyProperty =
        AvaloniaProperty.RegisterAttached<StyledElement, object?>("Key", typeof(DynamicTheme));

    static DynamicTheme()
    {
        KeyProperty.Changed.AddClassHandler<StyledElement>((element, e) =>
            element.Theme = e.NewValue is { } key && element.TryFindResource(key, out var theme) ? theme as ControlTheme
                : e.NewValue is string name ? EltadorIcon.FindIconTheme(name) : null);
    }

    public static object? GetKey(StyledElement element) => element.GetValue(KeyProperty);

    public static void SetKey(StyledElement element, object? key) => element.SetValue(KeyProperty, key);
}

/// <summary>Tab-control layout settings the theme reads.</summary>
public static class TabControlThemes
{
    public static readonly AttachedProperty<double> ContentWidthProperty =
        AvaloniaProperty.RegisterAttached<TabControl, double>("ContentWidth", typeof(TabControlThemes), double.NaN);

    public static double GetContentWidth(TabControl element) => element.GetValue(ContentWidthProperty);

    public static void SetContentWidth(TabControl element, double value) => element.SetValue(ContentWidthProperty, value);
}

/// <summary>Resource keys of the renderer's tool bar.</summary>
public static class RendererToolBar
{
    public const string TabStripThemeKey = "RendererToolBarTabStripTheme";
}
