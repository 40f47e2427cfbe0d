/*
 * Builds, in code, controls for the collaboration panel's header: sort-direction images,
 * data-source icons, two-line source captions, and a bordered button for creating new items. The
 * sort images are registered in a name scope, and then bind by element name to a sort button in
 * that same scope, so the image and button must share one scope. Source captions put a fixed
 * source line above a smaller project line whose text is bound to the data context. The new-item
 * border is meant to sit inside a control template, because its background comes from a template
 * binding.
 */
using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media.Imaging;
using Avalonia.Media.Immutable;
using Avalonia.Platform;
using Avalonia.Styling;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using CollaborationTexts = Eltador.Localization.Collaboration;

namespace Eltador.Views.Collaboration;

public partial class CollaborationPanel : UserControl, INotifyPropertyChanged, IPromptSave
{
    private Image CreateTitleSortImage(INameScope nameScope)
    {
        return CreateSortImage(nameScope, "TitleSortImage", "TitleSortButton", "AlphaSortAscendingIcon", "AlphaSortDescendingIcon");
    }

    private Image CreateStateSortImage(INameScope nameScope)
    {
        return CreateSortImage(nameScope, "StateSortImage", "StateSortButton", "StateSortAscendingIcon", "StateSortDescendingIcon");
    }

    /// <summary>
    /// Shared by both sort images: the image shows the ascending icon by default and swaps to the
    /// descending one while the named button's Content equals ListSortDirection.Descending.
    /// </summary>
    private Image CreateSortImage(INameScope nameScope, string imageName, string buttonName, string ascendingIconKey, string descendingIconKey)
    {
        var image = new Image { Name = imageName };
        nameScope.Register(imageName, image);

        // The converter compares the button's Content with the descending parameter. ElementName
        // is resolved in the supplied scope, which Binding.NameScope holds through a weak
        // reference.
        var isDescendingBinding = new Binding("Content")
        {
            ElementName = buttonName,
            NameScope = new WeakReference<INameScope?>(nameScope),
            Converter = (IValueConverter)MarkupSingletonValueConverter<IsEqualConverter>.Instance,
            ConverterParameter = ListSortDirection.Descending
        };
        // The IsDescending class is present only while the binding yields true. For example,
        // Content set to Descending adds the class, and Ascending removes it.
        image.BindClass("IsDescending", isDescendingBinding, null);

        var ascendingStyle = new Style(x => x.OfType<Image>());
        ascendingStyle.Setters.Add(new Setter(Image.SourceProperty, this.FindResource(ascendingIconKey)));
        image.Styles.Add(ascendingStyle);

        // This style is added after the ascending style, so when both match, the later style's
        // Source setter takes precedence.
        var descendingStyle = new Style(x => x.OfType<Image>().Class("IsDescending"));
        descendingStyle.Setters.Add(new Setter(Image.SourceProperty, this.FindResource(descendingIconKey)));
        image.Styles.Add(descendingStyle);

        return image;
    }

    private static Image CreateEmbeddedSourceIcon()
    {
        return CreateSourceIcon(new Uri("avares://Eltador.AvaloniaTheme/Resources/eltador.ico"));
    }

    private static Image CreateNewformaSourceIcon()
    {
        return CreateSourceIcon(new Uri("avares://Eltador.Views/Resources/CollaborationIcons/Newforma.png"));
    }

    /// <summary>
    /// The height is fixed at 24. The bitmap is read from the asset stream once, when the image is
    /// built.
    /// </summary>
    private static Image CreateSourceIcon(Uri source)
    {
        return new Image
        {
            Height = 24.0,
            Source = new Bitmap(AssetLoader.Open(source))
        };
    }

    private static TextBlock CreateEmbeddedSourceText()
    {
        var projectRun = new Run();
        // The path resolves against the caption's data context and only flows from source to
        // target.
        projectRun.Bind(Run.TextProperty, new Binding("Document.Name") { Mode = BindingMode.OneWay });
        return CreateSourceText(CollaborationTexts.Settings_EmbeddedDataSource_Name, projectRun);
    }

    private static TextBlock CreateBimTrackSourceText()
    {
        // Formats the hub and project as "{0} > {1}", so "North" and "Tower" give "North > Tower".
        // The loading text is shown when the binding cannot produce a value.
        var projectBinding = new MultiBinding
        {
            StringFormat = "{0} > {1}",
            FallbackValue = Miscellaneous.Generic_Loading_Name,
            Mode = BindingMode.OneWay
        };
        projectBinding.Bindings.Add(new Binding { Path = "HubName" });
        projectBinding.Bindings.Add(new Binding { Path = "ProjectName" });

        var projectRun = new Run();
        projectRun.Bind(Run.TextProperty, projectBinding);
        return CreateSourceText(BimTrack.Title, projectRun);
    }

    /// <summary>
    /// The caption's first line is the source title, a colon and the source name. After a line
    /// break comes a smaller span holding the project title and the caller's run, which keeps its
    /// own binding.
    /// </summary>
    private static TextBlock CreateSourceText(string sourceName, Run projectRun)
    {
        var textBlock = new TextBlock();
        textBlock.Inlines.Add(new Run { Text = CollaborationTexts.Settings_Source_Title });
        textBlock.Inlines.Add(": ");
        textBlock.Inlines.Add(new Run { Text = sourceName });
        textBlock.Inlines.Add(new LineBreak());

        // The fixed brush and 11-point size set the project line apart from the source line above
        // it.
        var projectSpan = new Span
        {
            Foreground = new ImmutableSolidColorBrush(4286611584u),
            FontSize = 11.0
        };
        projectSpan.Inlines.Add(new Run { Text = CollaborationTexts.Settings_Project_Title });
        projectSpan.Inlines.Add(": ");
        projectSpan.Inlines.Add(projectRun);
        textBlock.Inlines.Add(projectSpan);

        return textBlock;
    }

    /// <summary>
    /// Returns a 64-high border wrapping OuterButton, which invokes ApplicationCommands.New and
    /// gets its visuals from CreateOuterButtonContent.
    /// </summary>
    private Border CreateNewButtonBorder(INameScope nameScope)
    {
        var border = new Border();
        // A TemplateBinding only resolves when this border is created as part of a templated
        // control's template.
        border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
        border.SetValue(Layoutable.HeightProperty, 64.0, BindingPriority.Template);

        // When OuterButton is disabled, this style overrides its Background with a fixed brush.
        var disabledStyle = new Style(x => x.OfType<Button>().Name("OuterButton").Class(":disabled"));
        disabledStyle.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(16777215u)));
        border.Styles.Add(disabledStyle);

        var outerButton = new Button { Name = "OuterButton" };
        border.Child = outerButton;
        nameScope.Register("OuterButton", outerButton);
        outerButton.SetValue(RoutedCommand.CommandProperty, ApplicationCommands.New, BindingPriority.Template);
        outerButton.SetValue(Layoutable.MarginProperty, new Thickness(0.0, 0.0, 0.0, 0.0), BindingPriority.Template);
        outerButton.SetValue(Layoutable.HeightProperty, 64.0, BindingPriority.Template);
        outerButton.SetValue(
            TemplatedControl.TemplateProperty,
            new FuncControlTemplate<Button>((_, templateScope) => CreateOuterButtonContent(templateScope)),
            BindingPriority.Template);

        return border;
    }
}
