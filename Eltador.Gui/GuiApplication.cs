using Avalonia;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Themes.Fluent;

namespace Eltador.Gui;

/// <summary>The views' application: the base theme with the product's theme merged in.</summary>
public class GuiApplication : Application
{
    public override void Initialize()
    {
        Styles.Add(new FluentTheme());
        // The data grid's base theme (the room lists of the building-performance views).
        Styles.Add(new StyleInclude((Uri?)null) { Source = new Uri("avares://Avalonia.Controls.DataGrid/Themes/Fluent.xaml") });
        // The colour picker's base theme (the settings' colour picker).
        Styles.Add(new StyleInclude((Uri?)null) { Source = new Uri("avares://Avalonia.Controls.ColorPicker/Themes/Fluent/Fluent.xaml") });
        Styles.Add(new StyleInclude((Uri?)null) { Source = new Uri("avares://Eltador.AvaloniaTheme/Styles.axaml") });
        Resources.MergedDictionaries.Add(new ResourceInclude((Uri?)null) { Source = new Uri("avares://Eltador.AvaloniaTheme/Theme.axaml") });
    }
}
