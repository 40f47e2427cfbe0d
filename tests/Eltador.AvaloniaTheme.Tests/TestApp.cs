using Avalonia;
using Avalonia.Headless;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Themes.Fluent;

[assembly: AvaloniaTestApplication(typeof(Eltador.AvaloniaTheme.Tests.TestApp))]

namespace Eltador.AvaloniaTheme.Tests;

/// <summary>The application the views' host sets up: the base theme with this theme merged in.</summary>
public class TestApp : Application
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<TestApp>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    public override void Initialize()
    {
        Styles.Add(new FluentTheme());
        Styles.Add(new StyleInclude((Uri?)null) { Source = new Uri("avares://Eltador.AvaloniaTheme/Styles.axaml") });
        Resources.MergedDictionaries.Add(new ResourceInclude((Uri?)null) { Source = new Uri("avares://Eltador.AvaloniaTheme/Theme.axaml") });
    }
}
