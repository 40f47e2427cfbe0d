using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Styling;

namespace Eltador.AvaloniaTheme;

/// <summary>
/// An icon of the theme: a path icon whose look (its path data and size) comes from a control
/// theme in the theme's icon dictionary, found by key.
/// </summary>
public class EltadorIcon : PathIcon
{
    public static readonly StyledProperty<Size> IconSizeProperty =
        AvaloniaProperty.Register<EltadorIcon, Size>(nameof(IconSize), new Size(16, 16));

    /// <summary>A geometry to draw instead of the icon theme's path, or the icon theme to show.</summary>
    public static readonly StyledProperty<object?> IconProperty =
        AvaloniaProperty.Register<EltadorIcon, object?>(nameof(Icon));

    private static readonly Lazy<IResourceDictionary> s_icons = new(() =>
        (IResourceDictionary)new ResourceInclude((Uri?)null) { Source = new Uri("avares://Eltador.AvaloniaTheme/Icons.axaml") }.Loaded);

    static EltadorIcon()
    {
        IconSizeProperty.Changed.AddClassHandler<EltadorIcon>((icon, e) =>
        {
            var size = (Size)e.NewValue!;
            icon.Width = size.Width;
            icon.Height = size.Height;
        });
        IconProperty.Changed.AddClassHandler<EltadorIcon>((icon, e) =>
        {
            if (e.NewValue is ControlTheme theme)
            {
                icon.Theme = theme;
            }
            else
            {
                icon.Data = e.NewValue as Geometry;
            }
        });
    }

    public object? Icon
    {
        get => GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public Size IconSize
    {
        get => GetValue(IconSizeProperty);
        set => SetValue(IconSizeProperty, value);
    }

    /// <summary>The icon theme with <paramref name="key"/>: from the application's resources, else the theme's icon dictionary.</summary>
    public static ControlTheme? FindIconTheme(object key)
    {
        if (Application.Current?.TryFindResource(key, Application.Current.ActualThemeVariant, out var resource) == true
            && resource is ControlTheme applicationTheme)
        {
            return applicationTheme;
        }

        return s_icons.Value.TryGetResource(key, null, out resource) ? resource as ControlTheme : null;
    }

    /// <summary>A new icon showing the icon theme with <paramref name="key"/>.</summary>
    public static EltadorIcon FromKey(string key) => new() { Theme = FindIconTheme(key) };
}

/// <summary><c>{theme:EltadorIcon Key}</c>: a new <see cref="EltadorIcon"/> with the icon theme of that key.</summary>
public class EltadorIconExtension : MarkupExtension
{
    public EltadorIconExtension()
    {
    }

    public EltadorIconExtension(string key)
    {
        Key = key;
    }

    public string Key { get; set; } = string.Empty;

    public override object ProvideValue(IServiceProvider serviceProvider) => EltadorIcon.FromKey(Key);
}
