/*
 * Builds, in code, the control template for the collaboration panel's create-issue button: a
 * horizontal panel holding a 24×24 bordered add icon beside a localized label. The border's
 * background and brush and the icon's foreground follow the templated control through template
 * bindings. The label takes its colour from theme brush resources.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Eltador.AvaloniaTheme;
using CollaborationStrings = Eltador.Localization.Collaboration;
namespace Eltador.Views.Collaboration
{
  public partial class CollaborationPanel : UserControl, System.ComponentModel.INotifyPropertyChanged, IPromptSave
  {
    /// <summary>
    /// Static, so every button shares one template object, but the lambda runs for each templated
    /// control and builds a fresh tree of visuals.
    /// </summary>
    public static readonly FuncControlTemplate<TemplatedControl> CreateIssueButtonTemplate =
      new FuncControlTemplate<TemplatedControl>((parent, scope) =>
      {
        var panel = new StackPanel
        {
          Orientation = Orientation.Horizontal,
          Background = new ImmutableSolidColorBrush(0x00FFFFFFu)
        };
        // Matches only the TextBlock named Text while it has the :disabled pseudo-class, and
        // switches it to the disabled foreground brush.
        panel.Styles.Add(new Style(x => x.OfType<TextBlock>().Name("Text").Class(":disabled"))
        {
          Setters =
          {
            new Setter(TextBlock.ForegroundProperty,
              new DynamicResourceExtension(new BrushKeyExtension(BrushKeys.DisabledForeground).ProvideValue(null!)))
          }
        });

        var border = new Border
        {
          Margin = new Thickness(8, 8, 8, 8),
          Height = 24,
          Width = 24,
          VerticalAlignment = VerticalAlignment.Center
        };
        border.Bind(Border.BackgroundProperty, (IBinding)new TemplateBinding(TemplatedControl.BackgroundProperty));
        border.BorderThickness = new Thickness(1, 1, 1, 1);
        border.Bind(Border.BorderBrushProperty, (IBinding)new TemplateBinding(TemplatedControl.BorderBrushProperty));

        var icon = new EltadorIcon
        {
          Height = 24,
          Width = 24,
          Theme = parent.FindResource("AddItem") as ControlTheme
        };
        icon.Bind(TemplatedControl.ForegroundProperty, (IBinding)new TemplateBinding(TemplatedControl.ForegroundProperty));
        border.Child = icon;
        panel.Children.Add(border);

        var text = new TextBlock { Name = "Text" };
        scope.Register("Text", text);
        text.Bind(TextBlock.ForegroundProperty,
          text.GetResourceObservable(new BrushKeyExtension(BrushKeys.PrimaryForeground).ProvideValue(null!)),
          BindingPriority.Template);
        text.Text = CollaborationStrings.CreateIssue_Button;
        text.VerticalAlignment = VerticalAlignment.Center;
        panel.Children.Add(text);

        return panel;
      });
  }
}
