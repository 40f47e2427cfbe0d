using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.ViewModels.LightManagement;
using Eltador.Views.Settings;
using Avalonia.Input;
using Avalonia.VisualTree;
using ColorPicker = Eltador.Views.Settings.ColorPicker;

namespace Eltador.Views.LightManagement;

public class LightPropertyEditor : UserControl
{
    public static readonly StyledProperty<Avalonia.Styling.ControlTheme> MinIconThemeProperty =
        AvaloniaProperty.Register<LightPropertyEditor, Avalonia.Styling.ControlTheme>(nameof(MinIconTheme));

    public Avalonia.Styling.ControlTheme MinIconTheme
    {
        get => GetValue<Avalonia.Styling.ControlTheme>(MinIconThemeProperty);
        set => SetValue(MinIconThemeProperty, value);
    }

    public static readonly StyledProperty<Avalonia.Styling.ControlTheme> MaxIconThemeProperty =
        AvaloniaProperty.Register<LightPropertyEditor, Avalonia.Styling.ControlTheme>(nameof(MaxIconTheme));

    public Avalonia.Styling.ControlTheme MaxIconTheme
    {
        get => GetValue<Avalonia.Styling.ControlTheme>(MaxIconThemeProperty);
        set => SetValue(MaxIconThemeProperty, value);
    }

    public static readonly RoutedCommand ApplyDefaultValueCommand;

    private ILightProperty Property => DataContext as ILightProperty;

    public LightPropertyEditor()
    {
        InitializeComponent();
    }

    static LightPropertyEditor()
    {
        ApplyDefaultValueCommand = new RoutedCommand("ApplyDefaultValue", null);
        RoutedCommand.RegisterClassBinding<LightPropertyEditor>(new CommandBinding(ApplyDefaultValueCommand, ResetValue_Executed, ResetValue_CanExecute));
    }

    private static void ResetValue_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        LightPropertyEditor lightPropertyEditor = (LightPropertyEditor)sender;
        e.CanExecute = lightPropertyEditor.Property?.CanSetToDefault;
    }

    private static void ResetValue_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        LightPropertyEditor lightPropertyEditor = (LightPropertyEditor)sender;
        lightPropertyEditor.Property?.SetToDefault();
        var colorPicker = lightPropertyEditor.GetVisualDescendants().OfType<ColorPicker>().FirstOrDefault();
        colorPicker?.Reset();
    }

    /// <summary>
    /// Initialize component
    /// </summary>
    /// <param name="loadXaml">Load xaml</param>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.11.0")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
    }
}
