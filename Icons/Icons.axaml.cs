using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Icons;

/// <summary>The icon dictionary: the theme's icons.</summary>
public class Icons : ResourceDictionary
{
    public Icons()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
