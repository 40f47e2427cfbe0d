/*
 * Stand-in for Chaos.Eris.Avalonia's icon markup extension: gives the icon ControlTheme of a key,
 * as ErisTheme's resources hold it. The icons are blank placeholders of the icon's size.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;

namespace Chaos.Eris.Avalonia;

public class ErisIconExtension(object key) : MarkupExtension
{
    private static readonly Dictionary<object, ControlTheme> Themes = [];

    public object Key { get; } = key;

    public override object ProvideValue(IServiceProvider serviceProvider) => GetTheme(Key);

    /// <summary>
    /// The icon theme of the key; the same instance for the same key.
    /// </summary>
    public static ControlTheme GetTheme(object key)
    {
        lock (Themes)
        {
            if (!Themes.TryGetValue(key, out var theme))
            {
                theme = new ControlTheme(typeof(ErisIcon))
                {
                    Setters =
                    {
                        new Setter(ErisIcon.TemplateProperty, new FuncControlTemplate<ErisIcon>((_, _) => new Border { MinWidth = 16, MinHeight = 16 }))
                    }
                };
                Themes[key] = theme;
            }

            return theme;
        }
    }
}
