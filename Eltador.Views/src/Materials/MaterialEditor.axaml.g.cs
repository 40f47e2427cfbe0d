#nullable disable

using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using Eltador.AvaloniaTheme;
using Eltador.Views.Materials.Textures;

namespace Eltador.Views.Materials;

public partial class MaterialEditor : UserControl
{
    private static class TemplateBuilders
    {
        public static IControlTemplate BuildTextureTabsTemplate()
        {
            return new FuncControlTemplate((templatedParent, nameScope) =>
            {
                var grid = new Grid
                {
                    RowDefinitions = new RowDefinitions("Auto,*"),
                    ColumnDefinitions = new ColumnDefinitions("Auto,*")
                };

                var backButtonBorder = new Border();
                grid.Children.Add(backButtonBorder);
                backButtonBorder.SetValue(Layoutable.WidthProperty, 40d, BindingPriority.Template);
                backButtonBorder.Bind(Border.BackgroundProperty, new DynamicResourceExtension(ContentBackgroundKey()));

                var backButton = new ClickableIcon();
                backButtonBorder.Child = backButton;
                backButton.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                backButton.SetValue(EltadorApp.ButtonRoleProperty, default(ButtonRole), BindingPriority.Template);
                backButton.Bind(Button.CommandProperty, new Binding("DataContext.StopTextureEditingCommand")
                {
                    ElementName = "MaterialEditorHost",
                    NameScope = new WeakReference<INameScope>(templatedParent.FindNameScope())
                });

                var backIcon = new EltadorIcon();
                backButton.Content = backIcon;
                backIcon.SetValue(StyledElement.ThemeProperty, templatedParent.FindResource("BackButton") as ControlTheme, BindingPriority.Template);

                var itemsPresenter = new ItemsPresenter();
                grid.Children.Add(itemsPresenter);
                itemsPresenter.Name = "PART_ItemsPresenter";
                nameScope.Register("PART_ItemsPresenter", itemsPresenter);
                itemsPresenter.Bind(ItemsPresenter.ItemsPanelProperty, new TemplateBinding(ItemsControl.ItemsPanelProperty));
                itemsPresenter.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);

                var contentBorder = new Border();
                grid.Children.Add(contentBorder);
                contentBorder.SetValue(Grid.ColumnSpanProperty, 2, BindingPriority.Template);
                contentBorder.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
                contentBorder.Bind(Border.BackgroundProperty, new DynamicResourceExtension(ContentBackgroundKey()));

                var selectedContentHost = new ContentPresenter();
                contentBorder.Child = selectedContentHost;
                selectedContentHost.Bind(ContentPresenter.ContentProperty, new TemplateBinding(TabControl.SelectedContentProperty));
                selectedContentHost.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(TabControl.SelectedContentTemplateProperty));
                selectedContentHost.Name = "PART_SelectedContentHost";
                nameScope.Register("PART_SelectedContentHost", selectedContentHost);

                return grid;
            });
        }

        public static IDataTemplate BuildTextureSettingsTemplate()
        {
            return new FuncDataTemplate<object>((_, _) => new TextureSettings());
        }

        public static IControlTemplate BuildTextureThumbnailTemplate()
        {
            return new FuncControlTemplate((templatedParent, _) =>
            {
                var root = new Border();
                root.SetValue(Decorator.PaddingProperty, new Thickness(4, 4, 4, 4), BindingPriority.Template);
                root.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
                root.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
                root.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
                root.SetValue(Layoutable.UseLayoutRoundingProperty, true, BindingPriority.Template);
                root.Bind(Visual.IsVisibleProperty, new TemplateBinding(Visual.IsVisibleProperty));

                var grid = new Grid();
                root.Child = grid;
                grid.SetValue(Layoutable.MarginProperty, new Thickness(4, 0, 4, 0), BindingPriority.Template);
                grid.ColumnDefinitions = new ColumnDefinitions("24,*");

                var thumbnailBorder = new Border();
                grid.Children.Add(thumbnailBorder);
                thumbnailBorder.SetValue(Layoutable.UseLayoutRoundingProperty, true, BindingPriority.Template);
                thumbnailBorder.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

                var thumbnail = new Image();
                thumbnailBorder.Child = thumbnail;
                thumbnail.Bind(Image.SourceProperty, new Binding("Thumbnail")
                {
                    Converter = (IValueConverter)new ImageConverter().ProvideValue(null)
                });
                thumbnail.SetValue(StyledElement.ThemeProperty, templatedParent.FindResource("TextureThumbnailTheme") as ControlTheme, BindingPriority.Template);

                var displayTime = new TextBlock();
                grid.Children.Add(displayTime);
                displayTime.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                displayTime.Bind(TextBlock.TextProperty, new Binding("DisplayTime"));
                displayTime.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis, BindingPriority.Template);
                displayTime.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

                return root;
            });
        }

        private static object ContentBackgroundKey()
        {
            return new BrushKeyExtension(BrushKeys.ContentBackgroundBrush).ProvideValue(null);
        }
    }
}
