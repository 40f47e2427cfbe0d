/*
 * Builds, in code, the control template for a ListBox that shows its items, a loading indicator or
 * a load error, along with the content shown for a general load error. The template is a two-row
 * grid: an error bar on top whose content is the data context's LoadError, and below it a bordered
 * area holding the scroll viewer and an indeterminate progress bar. The ListBox's Tag and the
 * error bar's visibility decide which of the two lower parts shows. The error bar's content is
 * chosen by a template selector, with one template for default errors and one for authentication
 * errors.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Eltador.AvaloniaTheme;

namespace Eltador.Views.Collaboration;

public partial class CollaborationPanel : UserControl
{
    /// <summary>
    /// Turns a brush key into a dynamic resource binding, so the bound brush follows later changes
    /// to that resource.
    /// </summary>
    private static IBinding BrushResource(BrushKeys key)
    {
        return new DynamicResourceExtension(new BrushKeyExtension(key).ProvideValue(null!));
    }

    private static Control BuildListBoxTemplate(ListBox _, INameScope nameScope)
    {
        var root = new Grid
        {
            RowDefinitions = new RowDefinitions
            {
                new RowDefinition(new GridLength(0, GridUnitType.Auto)),
                new RowDefinition(new GridLength(1, GridUnitType.Star)),
            },
        };

        // Registering the name lets the ElementName bindings on the scroll viewer and loading bar
        // find this error bar.
        var errorBar = new ContentControl { Name = "ErrorBar" };
        nameScope.Register("ErrorBar", errorBar);
        errorBar.Bind(ContentControl.ContentProperty, new Binding("LoadError") { Priority = BindingPriority.Template });
        // The error bar shows only while LoadError is non-null, and its IsVisible feeds both
        // visibility rules below.
        errorBar.Bind(Visual.IsVisibleProperty, new Binding("LoadError") { Converter = ObjectConverters.IsNotNull });

        // Picks the error content by key, either the default load-error layout or the
        // authentication layout.
        var templateSelector = new UserFriendlyInnerExceptionTemplateSelector();
        templateSelector.AvailableTemplates.Add(
            UserFriendlyInnerExceptionTemplateSelector.DefaultKey,
            new FuncDataTemplate<object>((_, _) => BuildLoadErrorContent()));
        templateSelector.AvailableTemplates.Add(
            UserFriendlyInnerExceptionTemplateSelector.AuthenticationKey,
            new FuncDataTemplate<object>((_, _) => BuildAuthenticationErrorContent()));
        errorBar.DataTemplates.Add(templateSelector);
        root.Children.Add(errorBar);

        var border = new Border();
        // Places the list area in the star row, under the auto-sized error bar.
        border.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
        border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
        border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
        border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
        root.Children.Add(border);

        var contentGrid = new Grid();
        border.Child = contentGrid;

        var scrollViewer = new ScrollViewer { Name = "ScrollViewer" };
        nameScope.Register("ScrollViewer", scrollViewer);
        // Disabling horizontal scrolling limits items to the viewport width.
        scrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled, BindingPriority.Template);
        scrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto, BindingPriority.Template);
        // Shown when Tag is set or an error is visible. This is the exact negation of the loading
        // bar's rule, so exactly one of the two is visible. For example, Tag null with no error
        // shows only the loading bar, and an error shows the list even while Tag is still null.
        scrollViewer.Bind(Visual.IsVisibleProperty, new MultiBinding
        {
            Converter = BoolConverters.Or,
            Bindings =
            {
                new Binding("Tag")
                {
                    Converter = ObjectConverters.IsNotNull,
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(ListBox) },
                },
                new Binding("IsVisible") { ElementName = "ErrorBar" },
            },
        });
        scrollViewer.Content = new ItemsPresenter();
        contentGrid.Children.Add(scrollViewer);

        var loadingBar = new ProgressBar { Name = "LoadingBar" };
        nameScope.Register("LoadingBar", loadingBar);
        loadingBar.SetValue(Layoutable.MarginProperty, new Thickness(4, 4, 4, 4), BindingPriority.Template);
        loadingBar.SetValue(TemplatedControl.BorderThicknessProperty, new Thickness(1, 1, 1, 1), BindingPriority.Template);
        loadingBar.Bind(TemplatedControl.BorderBrushProperty, BrushResource(BrushKeys.ControlBorder));
        // Indeterminate, because no progress value is ever supplied.
        loadingBar.SetValue(ProgressBar.IsIndeterminateProperty, true, BindingPriority.Template);
        // Shown only while Tag is null and no error is visible.
        loadingBar.Bind(Visual.IsVisibleProperty, new MultiBinding
        {
            Converter = BoolConverters.And,
            Bindings =
            {
                new Binding("Tag")
                {
                    Converter = ObjectConverters.IsNull,
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(ListBox) },
                },
                new Binding("!IsVisible") { ElementName = "ErrorBar" },
            },
        });
        contentGrid.Children.Add(loadingBar);

        return root;
    }

    /// <summary>
    /// Builds the default error content: a bold localized heading, a line break, then the error's
    /// Message.
    /// </summary>
    private static Control BuildLoadErrorContent()
    {
        var border = new Border();
        // The brush is set at Template priority, so a local value on this border would take
        // precedence over it.
        border.SetValue(Border.BackgroundProperty, new ImmutableSolidColorBrush(16777215U), BindingPriority.Template);
        border.SetValue(Decorator.PaddingProperty, new Thickness(8, 8, 8, 8), BindingPriority.Template);
        border.SetValue(Layoutable.MarginProperty, new Thickness(4, 4, 4, 4), BindingPriority.Template);

        var textBlock = new TextBlock();
        border.Child = textBlock;
        textBlock.Bind(TextBlock.ForegroundProperty, BrushResource(BrushKeys.ApplicationForeground));
        textBlock.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap, BindingPriority.Template);

        // The null-forgiving operator asserts that Inlines is present on a new TextBlock.
        var inlines = textBlock.Inlines!;

        var titleRun = new Run();
        titleRun.SetValue(Run.TextProperty, Eltador.Localization.Collaboration.Issue_LoadError_Body, BindingPriority.Template);
        titleRun.SetValue(TextElement.FontWeightProperty, FontWeight.Bold, BindingPriority.Template);
        inlines.Add(titleRun);

        inlines.Add(new LineBreak());

        var messageRun = new Run();
        // Message is read from the data context, which is the LoadError object passed in as the
        // error bar's content.
        messageRun.Bind(Run.TextProperty, new Binding("Message") { Mode = BindingMode.OneWay });
        inlines.Add(messageRun);

        return border;
    }
}
