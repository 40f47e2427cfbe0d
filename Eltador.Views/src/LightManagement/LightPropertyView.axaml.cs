/*
 * Code-behind for a reusable control that shows one light property. It loads its XAML and exposes
 * a name, a value and an icon theme as styled properties that bindings and styles can set.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Styling;

namespace Eltador.Views.LightManagement;

public partial class LightPropertyView : UserControl
{
    /* Public Fields */
    public static readonly StyledProperty<string> PropertyNameProperty = AvaloniaProperty.Register<LightPropertyView, string>("PropertyName");
    public string PropertyName { get => GetValue<string>(PropertyNameProperty); set => SetValue(PropertyNameProperty, value); }

    /// <summary>
    /// Typed as object so values of any type can be bound.
    /// </summary>
    public static readonly StyledProperty<object> ValueProperty = AvaloniaProperty.Register<LightPropertyView, object>("Value");
    public object Value { get => GetValue<object>(ValueProperty); set => SetValue(ValueProperty, value); }

    /// <summary>
    /// Stays null until a caller or style sets it.
    /// </summary>
    public static readonly StyledProperty<ControlTheme> IconThemeProperty = AvaloniaProperty.Register<LightPropertyView, ControlTheme>("IconTheme");
    public ControlTheme IconTheme { get => GetValue<ControlTheme>(IconThemeProperty); set => SetValue(IconThemeProperty, value); }

    /* Constructors & Destructors */
    public LightPropertyView() => InitializeComponent();
}
