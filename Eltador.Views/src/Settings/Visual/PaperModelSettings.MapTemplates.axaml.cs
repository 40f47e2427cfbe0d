/*
 * Builds, in code, three templates for this partial UserControl and handles clicks on the items
 * they show. The Expander template stacks a header toggle above the content. The item template
 * lays out one row per PaperModelItem: preview image, variant name and id count. The items panel
 * template wraps those rows. Each row grid routes pointer releases to OnSearchItemPointerReleased,
 * which passes the clicked item to the view model's ShowMapModel.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Eltador.Localization;
using System;
using Avalonia.Collections;
using Eltador.AvaloniaTheme;
using Eltador.Common.Models;
using Eltador.Core.Logging;

namespace Eltador.Views.Settings.Visual
{
    public partial class PaperModelSettings : UserControl
    {
        /// <summary>
        /// Used only by the click handler, to report a data context of the wrong type.
        /// </summary>
        private readonly ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Checks the view's DataContext first, then the sender's. ShowMapModel is awaited only
        /// when both checks pass; otherwise the handler logs and returns.
        /// </summary>
        private async void OnSearchItemPointerReleased(object sender, PointerReleasedEventArgs args)
        {
            if (DataContext is not PaperModelMapSettingsViewModel model)
            {
                _logger.Error("DataContext is not PaperModelMapSettingsViewModel");
                return;
            }

            // Grids built by BuildItemTemplate get the templated item as their DataContext, so
            // they pass this check.
            if (sender is not Grid { DataContext: PaperModelItem item })
            {
                _logger.Warning("sender is nog PaperModelItem");
                return;
            }

            await model.ShowMapModel(item);
        }

        /// <summary>
        /// The header toggle's IsChecked is bound two-way to IsExpanded, so clicking the header
        /// expands or collapses the Expander. The presenter's visibility follows the same property.
        /// </summary>
        private FuncControlTemplate<Expander> BuildExpanderTemplate()
        {
            return new FuncControlTemplate<Expander>((expander, scope) =>
            {
                var panel = new DockPanel();
                panel.Bind(Panel.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));

                var toggle = new ToggleButton { Name = "PART_toggle" };
                // Registers the part in the template's name scope so it can be found by its PART_
                // name.
                toggle.RegisterInNameScope(scope);
                DockPanel.SetDock(toggle, Dock.Top);
                toggle.Bind(ContentControl.ContentProperty, new TemplateBinding(HeaderedContentControl.HeaderProperty));
                toggle.Bind(ContentControl.ContentTemplateProperty, new TemplateBinding(HeaderedContentControl.HeaderTemplateProperty));
                // If the resource is missing or is not a ControlTheme, the as cast gives null and
                // no theme is set here.
                toggle.Theme = expander.FindResource("DisclosureHeaderTheme") as ControlTheme;
                toggle.Bind(ToggleButton.IsCheckedProperty, new TemplateBinding(Expander.IsExpandedProperty) { Mode = BindingMode.TwoWay });
                toggle.Cursor = new Cursor(StandardCursorType.Hand);
                panel.Children.Add(toggle);

                var presenter = new ContentPresenter { Name = "PART_ContentPresenter" };
                presenter.RegisterInNameScope(scope);
                // Collapsing only hides the content; the content stays in the tree.
                presenter.Bind(IsVisibleProperty, new TemplateBinding(Expander.IsExpandedProperty));
                // The Expander's Padding becomes the presenter's Margin, placing space around the
                // content.
                presenter.Bind(MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
                presenter.Bind(HorizontalAlignmentProperty, new TemplateBinding(ContentControl.HorizontalContentAlignmentProperty));
                presenter.Bind(VerticalAlignmentProperty, new TemplateBinding(ContentControl.VerticalContentAlignmentProperty));
                presenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));
                presenter.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(ContentControl.ContentTemplateProperty));
                panel.Children.Add(presenter);

                return panel;
            });
        }

        private FuncDataTemplate<PaperModelItem> BuildItemTemplate()
        {
            return new FuncDataTemplate<PaperModelItem>((item, scope) =>
            {
                // Auto columns size to the image and the count, and the star column takes the
                // remaining width. The fully transparent background makes empty parts of the row
                // hit-testable, so a click anywhere on the row registers.
                var grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions
                    {
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(1, GridUnitType.Star),
                        new ColumnDefinition(GridLength.Auto)
                    },
                    Background = new ImmutableSolidColorBrush(0x00FFFFFFu)
                };
                // Direct covers releases on the grid itself, and Bubble covers releases that rise
                // from its image or text blocks.
                grid.AddHandler(PointerReleasedEvent, OnSearchItemPointerReleased, RoutingStrategies.Direct | RoutingStrategies.Bubble);

                var image = new Image
                {
                    Width = 32,
                    Height = 32,
                    Stretch = Stretch.Uniform
                };
                // PreviewImage goes through the shared ImageConverter instance before reaching
                // Source.
                image.Bind(Image.SourceProperty, new Binding("PreviewImage")
                {
                    Converter = MarkupSingletonValueConverter<ImageConverter>.Instance
                });
                grid.Children.Add(image);

                var name = new TextBlock
                {
                    Margin = new Thickness(4, 0, 4, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    TextTrimming = TextTrimming.CharacterEllipsis
                };
                Grid.SetColumn(name, 1);
                // The star column and CharacterEllipsis cut long names with an ellipsis instead of
                // pushing the count out of view.
                name.Bind(TextBlock.TextProperty, new Binding("VariantName"));
                grid.Children.Add(name);

                var count = new TextBlock
                {
                    Margin = new Thickness(4, 0, 4, 0),
                    VerticalAlignment = VerticalAlignment.Center
                };
                Grid.SetColumn(count, 2);
                // A PersistentIds collection holding 3 ids is shown as "(3)".
                count.Bind(TextBlock.TextProperty, new Binding("PersistentIds.Count") { StringFormat = "({0})" });
                grid.Children.Add(count);

                return grid;
            });
        }

        /// <summary>
        /// Items flow left to right and wrap onto new lines, with a 4-unit margin around the whole
        /// panel.
        /// </summary>
        private static FuncTemplate<Panel> BuildItemsPanel()
        {
            return new FuncTemplate<Panel>(() => new WrapPanel { Margin = new Thickness(4) });
        }
    }
}
